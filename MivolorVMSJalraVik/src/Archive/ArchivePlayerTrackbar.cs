using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Mivolor.VMS.JalraVik.Properties;

namespace Mivolor.VMS.JalraVik.Archive
{
  /// <summary> Кастомный трекбар с ограничениями и картинками. </summary>
  public class ArchivePlayerTrackbar : UserControl
  {
    #region Constants

    /// <summary> Отступ элемента trackbar от границы контрола. </summary>
    private const int INDENT = 9;

    #endregion



    #region Variables

    /// <summary> Идёт ли перемотка, начатая нажатием левой кнопки мыши на трекбаре. </summary>
    private bool _rewindingStarted;

    /// <summary> Находится ли мышка на трекбаре прямо сейчас. </summary>
    private bool _isMouseOver;

    #endregion

    #region Designer

    private IContainer components;
    private TrackBar trackbar;
    private PictureBox pictureForward;
    private PictureBox pictureBack;
    private ToolTip tooltip;

    #endregion



    #region Properties

    /// <summary> Скорость в кратном отношении. Отрицательное направление - значит назад. </summary>
    public double RewindSpeed
    {
      get { return BarValueToSpeed(this.trackbar.Value); }
    }

    /// <summary> Скорость воспроизведения изменена. </summary>
    public bool IsRewinding
    {
      get { return this.RewindSpeed != 0; }
    }

    /// <summary> Проматывание происходит вперед. </summary>
    public bool IsRewindingForward
    {
      get { return this.RewindSpeed > 0; }
    }

    /// <summary> Проматывание происходит назад. </summary>
    public bool IsRewindingBackward
    {
      get { return this.RewindSpeed < 0; }
    }

		/// <summary> RewindSpeed изменилась. </summary>
		public event EventHandler RewindSpeedChanged;

    #endregion



    #region Constructor, dispose

    /// <summary> Кастомный трекбар с ограничениями и картинками. </summary>
    public ArchivePlayerTrackbar()
    {
      this.InitializeComponent();
      this.SetStyle(ControlStyles.FixedHeight | ControlStyles.FixedWidth, true);

      this.trackbar.GotFocus += trackbar_GotFocus;
    }

    /// <summary> Освободить все используемые ресуры. </summary>
    /// <param name="disposing">Равно true, если управляемый ресурс должен быть удален;
    /// в противном случае — значение false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && this.components != null)
      {
        this.components.Dispose();
      }
      base.Dispose(disposing);
    }

    #endregion

    #region Methods

    /// <summary> Переводит значение мыши на трекбаре в значение bar-a. </summary>
    /// <param name="x">Координата X на контроле.</param>
    private int BarXToValue(int x)
    {
      // The trackbar is 158 wide, so the usable span is 158 - 2*9 = 140 pixels, mapped onto
      // -70..70. For example, x = 9 gives -70, x = 79 gives 0, and x = 149 gives 70. Results
      // outside the range are clamped, and only in-range values are rounded.
      double result = ((x - INDENT) * 140d / (this.trackbar.Width - INDENT * 2)) - 70;

      // Ограничения
      if (result < this.trackbar.Minimum)
      {
        result = this.trackbar.Minimum;
      }
      else if (result > this.trackbar.Maximum)
      {
        result = this.trackbar.Maximum;
      }
      else
      {
        result = Math.Round(result);
      }
      return (int)result;
    }

    /// <summary> Переводит значение bar-а в скорость. Скорость в кратном отношении.
    ///           Отрицательное направление - значит назад. </summary>
    /// <param name="value"> Значение value трекбара. </param>
    private double BarValueToSpeed(double value)
    {
      if (value == 0)
      {
        return 0;
      }

      // Направление
      double mul = 1;
      if (value < 0)
      {
        mul = -1;
      }

      // Если меньше 10, то ускорение линейное, иначе - ступенчатое (в два раза каждую десятую.
      if (Math.Abs(value) >= 10)
      {
        // The division is in double, so speed grows continuously rather than in steps. For
        // example, 10 gives 1, 15 gives about 1.41, 20 gives 2, and 70 gives 64.
        return mul * Math.Pow(2, (Math.Abs(value) / 10 - 1));
      }

      // Below 10 the speed is linear and keeps the sign of value, so -5 gives -0.5.
      return value / 10;
    }

    /// <summary> Скорость и тултип. </summary>
    private void ShowSpeedTooltip()
    {
		  double speed = this.RewindSpeed;
		  string newTooltip = string.Format(speed > 0 ? Resources.PlayerTrackbar_ForwardX : Resources.PlayerTrackbar_BackwardX,
                        Math.Abs(speed).ToString("f2"));

      // The tooltip text is set only when it differs, so it is not reset on every mouse event.
      if (this.tooltip.GetToolTip(this.trackbar) != newTooltip)
      {
        this.tooltip.SetToolTip(this.trackbar, newTooltip);
      }
    }

    protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
    {
			// Высота и ширина фиксированные, менять не можем
			base.SetBoundsCore(x, y, 160, 22, specified);
    }

    #endregion



    #region Events

    #region Component Designer generated code

    /// <summary> Required method for Designer support - do not modify
    /// the contents of this method with the code editor. </summary>
    private void InitializeComponent()
		{
		  this.components = new System.ComponentModel.Container();
		  System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ArchivePlayerTrackbar));
		  this.trackbar = new System.Windows.Forms.TrackBar();
		  this.pictureForward = new System.Windows.Forms.PictureBox();
		  this.pictureBack = new System.Windows.Forms.PictureBox();
		  this.tooltip = new System.Windows.Forms.ToolTip(this.components);
		  ((System.ComponentModel.ISupportInitialize)(this.trackbar)).BeginInit();
		  ((System.ComponentModel.ISupportInitialize)(this.pictureForward)).BeginInit();
		  ((System.ComponentModel.ISupportInitialize)(this.pictureBack)).BeginInit();
		  this.SuspendLayout();
		  // 
		  // trackbar
		  // 
		  this.trackbar.AutoSize = false;
		  this.trackbar.LargeChange = 0;
		  this.trackbar.Location = new System.Drawing.Point(1, 2);
		  this.trackbar.Margin = new System.Windows.Forms.Padding(0);
		  this.trackbar.Maximum = 70;
		  this.trackbar.Minimum = -70;
		  this.trackbar.Name = "trackbar";
		  this.trackbar.Size = new System.Drawing.Size(158, 20);
		  this.trackbar.SmallChange = 0;
		  this.trackbar.TabIndex = 1;
		  this.trackbar.TabStop = false;
		  this.trackbar.TickFrequency = 70;
		  this.trackbar.TickStyle = System.Windows.Forms.TickStyle.None;
		  this.trackbar.ValueChanged += new System.EventHandler(this.trackbar_ValueChanged);
		  this.trackbar.MouseDown += new System.Windows.Forms.MouseEventHandler(this.trackbar_MouseDown);
		  this.trackbar.MouseEnter += new System.EventHandler(this.trackbar_MouseEnter);
		  this.trackbar.MouseLeave += new System.EventHandler(this.trackbar_MouseLeave);
		  this.trackbar.MouseMove += new System.Windows.Forms.MouseEventHandler(this.trackbar_MouseMove);
		  this.trackbar.MouseUp += new System.Windows.Forms.MouseEventHandler(this.trackbar_MouseUp);
		  // 
		  // pictureForward
		  // 
		  this.pictureForward.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		  this.pictureForward.Image = ((System.Drawing.Image)(resources.GetObject("pictureForward.Image")));
		  this.pictureForward.Location = new System.Drawing.Point(155, 6);
		  this.pictureForward.Name = "pictureForward";
		  this.pictureForward.Size = new System.Drawing.Size(5, 8);
		  this.pictureForward.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
		  this.pictureForward.TabIndex = 2;
		  this.pictureForward.TabStop = false;
		  // 
		  // pictureBack
		  // 
		  this.pictureBack.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
		  this.pictureBack.Image = ((System.Drawing.Image)(resources.GetObject("pictureBack.Image")));
		  this.pictureBack.Location = new System.Drawing.Point(0, 6);
		  this.pictureBack.Name = "pictureBack";
		  this.pictureBack.Size = new System.Drawing.Size(5, 8);
		  this.pictureBack.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
		  this.pictureBack.TabIndex = 3;
		  this.pictureBack.TabStop = false;
		  // 
		  // tooltip
		  // 
		  this.tooltip.UseFading = false;
		  // 
		  // ArchivePlayerTrackbar
		  // 
		  this.Controls.Add(this.pictureBack);
		  this.Controls.Add(this.pictureForward);
		  this.Controls.Add(this.trackbar);
		  this.Name = "ArchivePlayerTrackbar";
		  this.Size = new System.Drawing.Size(160, 22);
		  ((System.ComponentModel.ISupportInitialize)(this.trackbar)).EndInit();
		  ((System.ComponentModel.ISupportInitialize)(this.pictureForward)).EndInit();
		  ((System.ComponentModel.ISupportInitialize)(this.pictureBack)).EndInit();
		  this.ResumeLayout(false);
		  this.PerformLayout();

		}

    #endregion

    /// <summary> Нажато. Находится ли мышка на бэкграунде, для начала расчетов скорости перемотки. </summary>
    private void trackbar_MouseDown(object sender, MouseEventArgs e)
    {
      if (e.Button != MouseButtons.Left)
      {
        return;
      }

			this._rewindingStarted = true;
		  this.trackbar.Value = this.BarXToValue(e.X);
		  this.ShowSpeedTooltip();
    }

    /// <summary> Отжато. Находится ли мышка на бэкграунде, для окончания расчётов перемотки. </summary>
    private void trackbar_MouseUp(object sender, MouseEventArgs e)
    {
			// The drag flag must be cleared before resetting, or ValueChanged would bump 0 up to
			// 2.
			this._rewindingStarted = false;
      this.trackbar.Value = 0;
    }

    /// <summary> Мышка зашла на контрл трекбара. </summary>
    private void trackbar_MouseEnter(object sender, EventArgs e)
    {
			this._isMouseOver = true;
    }

    /// <summary> Мышка ушла от бэкграунда трейкбара. </summary>
    private void trackbar_MouseLeave(object sender, EventArgs e)
    {
			// The value is reset while _isMouseOver is still true, so ValueChanged notifies
			// listeners of the return to 0. Clearing the flag first would skip that notification.
			this._rewindingStarted = false;
      this.trackbar.Value = 0;
      this.tooltip.Hide(this.trackbar);
			this._isMouseOver = false;
    }

    /// <summary> ValueChanged. Вызывает событие RewindSpeedChanged,
    ///           если _isMouseOver = false, сбрасывает значение. </summary>
    private void trackbar_ValueChanged(object sender, EventArgs e)
    {
      // Setting 0 again does not raise ValueChanged when the value is already 0, so this re-entry
      // stops after one pass.
      if (!this._isMouseOver)
      {
        this.trackbar.Value = 0;
        return;
      }

      if (this._rewindingStarted)
      {
        // Если находимся на бэкграунде трекбара, то устанавливаем мин. ускорение
        if (this.trackbar.Value >= 0 && this.trackbar.Value < 2)
        {
          this.trackbar.Value = 2;
        }
        else if (this.trackbar.Value < 0 && this.trackbar.Value > -2)
        {
          this.trackbar.Value = -2;
        }

        this.RewindSpeedChanged?.Invoke(this, EventArgs.Empty);
      }
      else
      {
        this.RewindSpeedChanged?.Invoke(this, EventArgs.Empty);
      }
    }

    /// <summary> Двигает трекбар мышью. </summary>
    private void trackbar_MouseMove(object sender, MouseEventArgs e)
    {
		  double value = this.BarXToValue(e.X);
			if (value >= 0d && value < 2)
			{
				value = 2;
			}
			else if (value < 0 && value > -2)
			{
				value = -2;
			}
			string newTooltip = string.Format(value > 0 ? Resources.PlayerTrackbar_PlayForwardX : Resources.PlayerTrackbar_PlayBackwardX,
					  this.BarValueToSpeed(Math.Abs(value)).ToString("f2"));

			// With no button held, the tooltip only previews the speed under the cursor. The
			// preview takes the absolute value, so the sign comes only from the chosen string.
			if (e.Button == MouseButtons.None && this.tooltip.GetToolTip(this.trackbar) != newTooltip)
      {
        this.tooltip.SetToolTip(this.trackbar, newTooltip);
      }

      // A left-button move is treated as a new press, which makes dragging continuous.
      if (e.Button == MouseButtons.Left)
      {
        this.trackbar_MouseDown(sender, e);
      }
    }

    private void trackbar_GotFocus(object sender, EventArgs e)
    {
      if (this.Parent != null)
      {
        // Focus is passed to the parent so the inner trackbar never keeps focus.
        this.Parent.Focus();
      }
    }

    #endregion

  }
}
