/*
 * Stacks captioned child controls in a one-column table, each caption in an even row with its
 * control in the odd row below, and lets the user collapse or restore a control by clicking or
 * double-clicking its caption. A control counts as minimized when it has been removed from the
 * table. Restoring or adding a control, or resizing the panel, minimizes other controls, from the
 * last upward, until every visible control is at least MIN_CONTROL_HEIGHT pixels high. Minimizing
 * the last visible control outside that pass restores its neighbour instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Mivolor.VMS.Client;

namespace Mivolor.VMS.JalraVik
{
	[Obfuscation(Exclude=true)]
	public class ManagerPanel : UserControl
	{
		const int MIN_CONTROL_HEIGHT = 80;

		/// <summary>
		/// Zero-height filler that takes the last control's row while that control is minimized and
		/// is removed again when it is restored.
		/// </summary>
		Panel _bottomPanel;

		/// <summary>
		/// Cleared while ProcessMinimizeRestrictions runs, so the minimizations it triggers do not
		/// restore a neighbour in SetControlMinimized.
		/// </summary>
		bool _canMaximizeNext;

		IContainer components;
		TableLayoutPanelEx tableLayoutPanel;

		List<Control> _controls = new List<Control>();
		List<PanelCaptionControl> _captionControls = new List<PanelCaptionControl>();
		List<Control> _fixedHeightControls = new List<Control>();

		[Browsable(true)]
		public event ManagerPanelRestoreMinimizeHandler ControlRestoreMinimize;
		protected void OnControlRestoreMinimize(ManagerPanelRestoreMinimizeEventArgs args)
		{
			if (ControlRestoreMinimize != null) { ControlRestoreMinimize(this, args); }
		}

		public ManagerPanel()
		{
			InitializeComponent();

			_bottomPanel = new Panel();
			_bottomPanel.Height = 0;
			_bottomPanel.Margin = Padding.Empty;
		}

		public Control GetControl(int index)
		{
			if (index < 0 || index >= _controls.Count) { throw new ArgumentOutOfRangeException(); }
			return _controls[index];
		}
		public bool GetControlMinimized(int index)
		{
			if (index < 0 || index >= _controls.Count) { throw new ArgumentOutOfRangeException(); }
			// The control stays in _controls in both states; only its presence in the table
			// changes.
			return tableLayoutPanel.Controls.IndexOf(_controls[index]) == -1;
		}
		public void SetControlMinimized(int index, bool value)
		{
			if (index < 0 || index >= _controls.Count) { throw new ArgumentOutOfRangeException(); }
			// Nothing happens when the state is unchanged or there is a single control, so a lone
			// control can never be collapsed.
			if (value != GetControlMinimized(index) && _controls.Count > 1)
			{
				Control control = _controls[index];
				// Control i sits in row 2i+1 below its caption in row 2i; e.g. index 2 uses rows 4
				// and 5.
				int rowIndex = index * 2 + 1;
				bool isLast = (rowIndex == tableLayoutPanel.RowStyles.Count - 1);

				if (!value)
				{
					if (isLast) { tableLayoutPanel.Controls.Remove(_bottomPanel); }
					tableLayoutPanel.Controls.Add(control, 0, rowIndex);
					if (_fixedHeightControls.IndexOf(control) == -1)
					{
						// Fixed-height rows keep AutoSize in both states; other rows switch
						// between filling the space and collapsing.
						tableLayoutPanel.RowStyles[rowIndex] = new RowStyle(SizeType.Percent, 100.0f);
					}
				}
				else
				{
					tableLayoutPanel.Controls.Remove(control);
					if (_fixedHeightControls.IndexOf(control) == -1)
					{
						tableLayoutPanel.RowStyles[rowIndex] = new RowStyle(SizeType.AutoSize);
					}
					if (isLast) { tableLayoutPanel.Controls.Add(_bottomPanel, 0, rowIndex); }
				}

				PanelCaptionControl capControl = _captionControls[index];
				capControl.Minimized = value;
				OnControlRestoreMinimize(new ManagerPanelRestoreMinimizeEventArgs(index, value));

				// After minimizing, a neighbour is restored if nothing would stay visible; after
				// restoring, other controls are shrunk so the restored one keeps room.
				if (value)
				{
					if (_canMaximizeNext && AllAreMinimized())
					{
						// Wraps around: with 3 controls, minimizing index 2 restores index 0.
						int index2 = (index < _controls.Count - 1 ? index + 1 : 0);
						SetControlMinimized(index2, false);
					}
				}
				else { ProcessMinimizeRestrictions(index); }
			}
		}

		public void AddControl(Control control, string captionText, bool fixedHeight = false)
		{
			if (control == null) { throw new ArgumentNullException(); }
			// Row 0 already exists from InitializeComponent, so the first caption reuses its style
			// while later captions append a row.
			int rowIndex1 = _captionControls.Count * 2;
			int rowIndex2 = _controls.Count * 2 + 1;

			// Icons appear only once there are two or more items, matching the single-control rule
			// in SetControlMinimized.
			for (int i = 0; i < _captionControls.Count; i++) { _captionControls[i].ShowIcon = true; }

			PanelCaptionControl capControl = new PanelCaptionControl();
			capControl.Caption = (captionText ?? string.Empty);
			capControl.ShowIcon = (_controls.Count > 0);
			capControl.Dock = DockStyle.Top;
			capControl.Margin = Padding.Empty;
			capControl.IconClick += new EventHandler(captionControl_IconClick);
			capControl.DoubleClick += new EventHandler(captionControl_DoubleClick); 
			if (rowIndex1 == 0)
			{
				tableLayoutPanel.RowStyles[rowIndex1] = new RowStyle(SizeType.AutoSize);
			}
			else { tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize)); }
			tableLayoutPanel.Controls.Add(capControl, 0, rowIndex1);
			_captionControls.Add(capControl);

			control.Dock = DockStyle.Fill;
			control.Margin = Padding.Empty;
			tableLayoutPanel.RowStyles.Add(fixedHeight ? new RowStyle(SizeType.AutoSize) : new RowStyle(SizeType.Percent, 100.0f));
			tableLayoutPanel.Controls.Add(control, 0, rowIndex2);
			_controls.Add(control);
			if (fixedHeight) { _fixedHeightControls.Add(control); }

			// The new control is excluded, so older controls are minimized first when space is
			// short.
			ProcessMinimizeRestrictions(_controls.Count - 1);
		}

		void PreDispose()
		{
			foreach (Control control in _controls)
			{
				// Minimized controls are no longer children of the table, so they are disposed
				// here; the same holds for the filler panel.
				if (tableLayoutPanel.Controls.IndexOf(control) == -1) { control.Dispose(); }
			}
			if (tableLayoutPanel.Controls.IndexOf(_bottomPanel) == -1) { _bottomPanel.Dispose(); }
		}

		bool AllAreMinimized()
		{
			for (int i = 0; i < _controls.Count; i++)
			{
				if (!GetControlMinimized(i)) { return false; }
			}
			return true;
		}
		bool IsMinimizeNeeded()
		{
			for (int i = 0; i < _controls.Count; i++)
			{
				if (!GetControlMinimized(i) && _controls[i].Height < MIN_CONTROL_HEIGHT) { return true; }
			}
			return false;
		}
		void ProcessMinimizeRestrictions(int excludeIndex)
		{
			_canMaximizeNext = false;
			// Stops as soon as no visible control is under MIN_CONTROL_HEIGHT; the excluded
			// control is never minimized here.
			for (int i = _controls.Count - 1; i >= 0; i--)
			{
				if (!IsMinimizeNeeded()) { break; }
				if (i != excludeIndex && !GetControlMinimized(i))
				{
					SetControlMinimized(i, true);
				}
			}
			_canMaximizeNext = true;
		}

		void captionControl_DoubleClick(object sender, EventArgs e)
		{
			// Caption i belongs to control i, since both lists grow together in AddControl.
			int index = _captionControls.IndexOf((PanelCaptionControl)sender);
			SetControlMinimized(index, !GetControlMinimized(index));
		}

		private void captionControl_IconClick(object sender, EventArgs e)
		{
			captionControl_DoubleClick(sender, e);
		}

		private void ManagerPanel_Resize(object sender, EventArgs e)
		{
			// Zero height is skipped; otherwise the first control is kept and later ones are
			// minimized as needed.
			if (Height != 0) { ProcessMinimizeRestrictions(0); }
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				PreDispose();
				if (components != null) { components.Dispose(); }
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			tableLayoutPanel = new TableLayoutPanelEx();
			SuspendLayout();

			tableLayoutPanel.CellBorderStyle = TableLayoutPanelCellBorderStyle.Single;
			tableLayoutPanel.ColumnCount = 1;
			tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100.0f));
			tableLayoutPanel.Dock = DockStyle.Fill;
			tableLayoutPanel.Location = new Point(0, 0);
			tableLayoutPanel.Name = "tableLayoutPanel";
			tableLayoutPanel.RowCount = 1;
			tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100.0f));
			tableLayoutPanel.Size = new Size(186, 470);
			tableLayoutPanel.TabIndex = 1;

			AutoScaleDimensions = new SizeF(6.0f, 13.0f);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(tableLayoutPanel);
			MinimumSize = new Size(120, 0);
			Name = "ManagerPanel";
			Size = new Size(186, 470);
			Resize += new EventHandler(ManagerPanel_Resize);
			ResumeLayout(false);
		}
	}

	/// <summary>
	/// Event data raised after a control changes state: its index in the panel and whether it is
	/// now minimized.
	/// </summary>
	public class ManagerPanelRestoreMinimizeEventArgs : EventArgs
	{
		public readonly int Index;
		public bool IsMinimized;

		public ManagerPanelRestoreMinimizeEventArgs(int index, bool isMinimized)
		{
			Index = index;
			IsMinimized = isMinimized;
		}
	}
}
