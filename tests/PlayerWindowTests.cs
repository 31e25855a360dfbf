/*
 * Exercises the archive player's windows and controls against a temporary disk from TestDisk,
 * which WriteDisk fills with two cameras recording ten one-second frames each from Start. Most
 * tests open that disk and drive real forms. Modal dialogs are answered by WhenShown, which is
 * registered before the call that opens them, because that call blocks until the dialog closes.
 * Private fields and methods are reached through reflection. WaitUntil pumps the message loop so
 * background reading can show its frames before assertions run. The process tests redirect
 * XDG_CONFIG_HOME so that profiles are written into throwaway folders.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Mivolor.VMS.Client;
using Mivolor.VMS.Client.VideoExport;
using Mivolor.VMS.Client.WinForms;
using Mivolor.VMS.JalraVik;
using Mivolor.VMS.JalraVik.Archive;
using Xunit;
using MainMenu = Mivolor.VMS.JalraVik.MainMenu;

namespace Mivolor.VMS.Tests
{
    /// <summary>
    /// The player's window, video grid and export, run under Xvfb.
    /// </summary>
    [Collection("player")]
    public class PlayerWindowTests
    {
        private static readonly Guid Gate = new Guid("7b2e4d3c-0001-4f60-9b0c-000000000001");
        private static readonly Guid Yard = new Guid("7b2e4d3c-0002-4f60-9b0c-000000000002");
        private static readonly DateTime Start = TestDisk.Day.AddHours(10);

        /// <summary>
        /// Only Yard is set to receive audio, which is what SoundPlaysOnlyForACameraThatRecordsIt
        /// relies on. Both sequences start at Start with one-second spacing, so frames exist from
        /// Start to Start plus nine seconds.
        /// </summary>
        private static TestDisk WriteDisk()
        {
            var disk = new TestDisk();
            disk.Writer.WriteSettings(new[] { new Camera { ID = Gate, Name = "Gate" }, new Camera { ID = Yard, Name = "Yard", ReceiveAudio = true } }, new CameraGroup[0]);
            disk.Writer.WriteSequence(Gate, "Gate", Start, 10, TimeSpan.FromSeconds(1), RecordReason.Motion, false, false);
            disk.Writer.WriteSequence(Yard, "Yard", Start, 10, TimeSpan.FromSeconds(1), RecordReason.Motion, false, false);
            return disk;
        }

        private static T Field<T>(object owner, string name)
        {
            // The lookup covers non-public instance fields of the runtime type. A misspelt name
            // makes GetField return null, so the test fails here with a NullReferenceException
            // rather than at an assertion.
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>
        /// Runs the action on the modal window of that type as soon as its message loop is idle.
        /// </summary>
        private static void WhenShown<T>(Action<T> action) where T : Form
        {
            // The handler is declared before it is assigned so the lambda can refer to itself and
            // unsubscribe.
            EventHandler idle = null;
            idle = (sender, e) =>
            {
                // Only a modal, visible form of type T counts, so other open windows of the same
                // type are ignored.
                T dialog = Application.OpenForms.OfType<T>().FirstOrDefault(form => form.Modal && form.Visible);
                if (dialog != null)
                {
                    // Unsubscribing before the action runs makes it run once, even if the action
                    // itself pumps messages and raises Idle again.
                    Application.Idle -= idle;
                    action(dialog);
                }
            };
            Application.Idle += idle;
        }

        /// <summary>
        /// Opens the disk through File > Open's disk dialog, which lists it in place of the drives.
        /// </summary>
        private static void OpenArchive(MainForm form, TestDisk disk)
        {
            // This must be registered before form.OpenArchive, which shows the disk dialog modally
            // and returns only after the OK click below closes it.
            WhenShown<SelectDisksForm>(dialog =>
            {
                var list = Field<CheckedListBox>(dialog, "listBox");
                list.Items.Clear();
                // The drive list is replaced by the test disk's folder, added already checked, so
                // OK opens exactly that one disk.
                list.Items.Add(disk.Name, true);
                Field<Button>(dialog, "buttonOk").PerformClick();
            });
            form.OpenArchive();
        }

        /// <summary>
        /// Handles the window messages until the condition holds.
        /// </summary>
        private static void WaitUntil(Func<bool> condition)
        {
            // The loop allows at most 500 rounds of 20 ms sleep plus message handling, roughly ten
            // seconds, before the final check fails the test.
            for (int i = 0; i < 500 && !condition(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Assert.True(condition());
        }

        [Fact]
        public void MainWindowOpensAndClosesAnArchiveAndGoesFullscreen()
        {
            using (TestDisk disk = WriteDisk())
            using (var form = new MainForm())
            {
                form.Show();
                Assert.Equal("Mivolor VMS Archive Player", form.Text);

                // A handler that asks the manager from another thread is answered, each time.
                var counts = new List<int>();
                // Each StateChanged raised during opening queries the manager from a pool thread.
                // If that query is not answered within two seconds, -1 is recorded instead of the
                // test hanging, so a blocked answer shows up in counts.
                EventHandler ask = (sender, e) =>
                {
                    Task<int> count = Task.Run(() => ServerConnectionManager.GetConnections().Count);
                    counts.Add(count.Wait(2000) ? count.Result : -1);
                };
                ServerConnectionManager.StateChanged += ask;
                OpenArchive(form, disk);
                ServerConnectionManager.StateChanged -= ask;
                // Opening raises the event twice: once while no connection is listed and once
                // after the disk's connection is added.
                Assert.Equal(new[] { 0, 1 }, counts);
                Assert.Equal("Mivolor VMS Archive Player: " + disk.Name, form.Text);
                Assert.True(Field<HistoryControl>(form, "historyControl").Visible);

                form.FullScreen = true;
                Assert.False(Field<MainMenu>(form, "mainMenu").Visible);
                form.FullScreen = false;
                Assert.True(Field<MainMenu>(form, "mainMenu").Visible);

                form.CloseFile();
                Assert.Equal("Mivolor VMS Archive Player", form.Text);
                // Closing the file removes the disk's connection, and the title loses the disk
                // name.
                Assert.Empty(ServerConnectionManager.GetConnections());
            }
        }

        [Fact]
        public void ViewMenuStretchFollowsTheProfile()
        {
            using (TestDisk disk = WriteDisk())
            using (var form = new MainForm())
            {
                form.Show();
                OpenArchive(form, disk);
                var menu = Field<MainMenu>(form, "mainMenu");

                // Each menu item writes its stretch type into the current profile, and the check
                // marks follow that profile rather than the click alone.
                Field<ToolStripMenuItem>(menu, "menuViewDoNotStretch").PerformClick();
                Assert.Equal(ImageStretchType.None, UserProfileManager.CurrentProfile.ImageStretchType);
                Assert.True(Field<ToolStripMenuItem>(menu, "menuViewDoNotStretch").Checked);

                Field<ToolStripMenuItem>(menu, "menuViewStretchWithRatio").PerformClick();
                Assert.Equal(ImageStretchType.All, UserProfileManager.CurrentProfile.ImageStretchType);
                Assert.False(Field<ToolStripMenuItem>(menu, "menuViewDoNotStretch").Checked);
                form.CloseFile();
            }
        }

        [Fact]
        public void ClosingTheWindowSavesTheProfileForTheNextStart()
        {
            string folder = Path.Combine(Path.GetTempPath(), "profile" + Guid.NewGuid().ToString("N"));
            // The profile file is written under this variable's folder, so the test reads and
            // writes only its own fresh folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
            UserProfile before = UserProfileManager.CurrentProfile;
            try
            {
                using (var form = new MainForm())
                {
                    form.Show();
                    // Hiding the left panel changes the profile, and closing the window saves it.
                    Field<HistoryControl>(form, "historyControl").ShowLeftPanel = false;
                    form.Close();
                }

                MethodInfo load = typeof(UserProfileManager).GetMethod("Load", BindingFlags.NonPublic | BindingFlags.Static);
                // The private Load reads the profile back from disk. Making it current lets the
                // second window start from what the first one saved.
                UserProfileManager.SetCurrentProfile((UserProfile)load.Invoke(null, null));
                using (var form = new MainForm())
                {
                    form.Show();
                    Assert.False(Field<HistoryControl>(form, "historyControl").ShowLeftPanel);
                }

                // A file that names a type no setting holds is not read.
                Field<Hashtable>(UserProfileManager.CurrentProfile, "_properties")["Other"] = new Version(1, 0);
                // The saved value was false, so the true read back shows that the whole file was
                // set aside, not only the unknown entry.
                UserProfileManager.Save();
                Assert.True(((UserProfile)load.Invoke(null, null)).ArchiveShowLeftPanel);

                // The closed windows' toolbars no longer follow the profile.
                var handlers = (Delegate)typeof(UserProfileManager).GetField("StateChanged", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                Assert.DoesNotContain(handlers?.GetInvocationList() ?? new Delegate[0], handler => handler.Target is HistoryMainToolbar);
            }
            finally
            {
                // The original profile and environment are restored so the later tests in the
                // collection see the state they started with.
                UserProfileManager.SetCurrentProfile(before);
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void StopArgumentClosesTheRunningPlayerWhichSavesItsProfile()
        {
            string player = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Mivolor.VMS.JalraVik.exe");
            string folder = Path.Combine(Path.GetTempPath(), "profile" + Guid.NewGuid().ToString("N"));
            // The player runs as a separate Mono process with its own profile folder; standard
            // error is captured to explain an early exit.
            var start = new ProcessStartInfo("mono", "\"" + player + "\"") { UseShellExecute = false, RedirectStandardError = true };
            start.EnvironmentVariables["XDG_CONFIG_HOME"] = folder;
            var running = Process.Start(start);
            // This shell only sleeps, with the player's path as its $0, so its command line names
            // the player without being one. It must survive -stop.
            var other = Process.Start(new ProcessStartInfo("sh", "-c \"sleep 30\" \"" + player + "\"") { UseShellExecute = false });
            try
            {
                // The four-second pause gives the player time to start its window before the stop
                // request is sent.
                Thread.Sleep(4000);
                Assert.False(running.HasExited, running.HasExited ? running.StandardError.ReadToEnd() : null);

                var stop = Process.Start(new ProcessStartInfo("mono", "\"" + player + "\" -stop") { UseShellExecute = false });
                Assert.True(stop.WaitForExit(20000));
                Assert.True(running.WaitForExit(5000));
                // The profile file appearing after the stop shows that the player shut down
                // through its normal close path, which saves the profile.
                Assert.True(File.Exists(Path.Combine(folder, Brand.ProductShortName, "archivePlayer.profile")));
                Assert.False(other.HasExited);
            }
            finally
            {
                // Whatever is still running after a failed assertion is killed, so no process
                // outlives the test.
                foreach (Process process in new[] { running, other }.Where(process => !process.HasExited))
                {
                    process.Kill();
                }
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
        }

        [Fact]
        public void InterfaceLanguageComesFromTheConfigurationFile()
        {
            // A copy of the program beside a configuration that names Russian, started in a domain
            // of its own, so that neither the build output nor this domain changes.
            string program = AppDomain.CurrentDomain.BaseDirectory;
            string folder = Path.Combine(Path.GetTempPath(), "ru" + Guid.NewGuid().ToString("N"));
            // The empty name copies the program's own folder; the other two hold the Russian
            // resources and the configuration file.
            foreach (string subfolder in new[] { String.Empty, "ru", "config" })
            {
                Directory.CreateDirectory(Path.Combine(folder, subfolder));
                foreach (string file in Directory.GetFiles(Path.Combine(program, subfolder)))
                {
                    File.Copy(file, Path.Combine(folder, subfolder, Path.GetFileName(file)));
                }
            }
            string config = Path.Combine(folder, "config", Brand.ConfigFileName);
            // Only the copy's configuration changes, switching the language value from en to ru.
            File.WriteAllText(config, File.ReadAllText(config).Replace("value=\"en\"", "value=\"ru\""));
            // DoCallBack runs on this thread, and the culture start sets thread cultures, so they
            // are saved here and restored in finally.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            CultureInfo uiCulture = Thread.CurrentThread.CurrentUICulture;
            AppDomain domain = AppDomain.CreateDomain("ru", null, new AppDomainSetup { ApplicationBase = folder });
            try
            {
                // The callback runs inside the new domain, whose application base is the copy, so
                // it reads the edited configuration.
                domain.DoCallBack(StartInTheConfiguredLanguage);

                // The caption is passed back as domain data, because the callback is a static
                // method and has no return value.
                Assert.Equal("Открыть архив", domain.GetData("caption"));
            }
            finally
            {
                // Unloading comes before deleting the folder, because the domain has loaded
                // assemblies from the copy.
                AppDomain.Unload(domain);
                Thread.CurrentThread.CurrentCulture = culture;
                Thread.CurrentThread.CurrentUICulture = uiCulture;
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Sets the cultures as the player's start does and tells the disk dialog's caption.
        /// </summary>
        private static void StartInTheConfiguredLanguage()
        {
            // This reads the configured language and sets the thread's cultures, so the dialog
            // created next loads its Russian caption.
            RSArchivePlayerCulture.Initialize();
            using (var dialog = new SelectDisksForm())
            {
                AppDomain.CurrentDomain.SetData("caption", dialog.Text);
            }
        }

        [Fact]
        public void CellsOfTheProfileShowTheirCamerasFrames()
        {
            using (TestDisk disk = WriteDisk())
            using (var control = new ArchiveReaderControl { Size = new Size(640, 480) })
            {
                disk.Open();
                // The default 2 x 2 profile starts with Gate in the first cell and the other three
                // empty. Setting cell 3 gives Gate, empty, empty, Yard.
                ViewProfile profile = ViewProfile.CreateDefaultProfiles(Gate, true).Single(p => p.Name == "2 x 2");
                profile.Cells[3].CameraID = Yard;

                // The matrix fills on background reads, so the assertions wait until the time has
                // reached Start plus three seconds and Yard's cell has an image.
                control.Init(profile, Start.AddSeconds(3), null, SequenceDirection.Forward);
                List<ArchivePaintControl> cells = control.GetMatrixControl().Controls.Cast<ArchivePaintControl>().ToList();
                WaitUntil(() => control.CurrentTime == Start.AddSeconds(3) && cells[3].GetCurrentImageSize() != Size.Empty);

                Assert.Equal(4, cells.Count);
                Assert.Equal(new[] { Gate, Guid.Empty, Guid.Empty, Yard }, control.GetCurrentProfile().Cells.Select(cell => cell.CameraID));
                // An empty cell holds no picture, so its image size stays Size.Empty.
                Assert.Equal(Size.Empty, cells[1].GetCurrentImageSize());
                // The stub draws frames deterministically, so the image copy is checked against a
                // fresh drawing of Gate at the same second by its size and one sampled pixel.
                using (var shown = new Bitmap(new MemoryStream(Stubs.ArchiveWriter.DrawFrame("Gate", Start.AddSeconds(3)))))
                using (Bitmap snapshot = control.GetCurrentImageCopy())
                {
                    Assert.Equal(shown.Size, snapshot.Size);
                    Assert.Equal(shown.GetPixel(40, 20), snapshot.GetPixel(40, 20));
                }

                // With cell 1 selected, the camera goes into that empty cell, and the selected
                // camera becomes Yard.
                control.GetMatrixControl().SelectedIndex = 1;
                control.SetSelectedCellCamera(Yard);
                WaitUntil(() => cells[1].GetCurrentImageSize() != Size.Empty);
                Assert.Equal(Yard, control.SelectedCameraID);
            }
        }

        [Fact]
        public void SoundPlaysOnlyForACameraThatRecordsIt()
        {
            using (TestDisk disk = WriteDisk())
            using (var control = new ArchiveReaderControl())
            {
                disk.Open();

                // Yard was written with ReceiveAudio, so starting it with sound requested turns
                // sound on.
                control.Init(Yard, true, Start);
                Assert.True(control.GetPlayAudio());

                // Gate records no audio, so the same request leaves both the ability and the flag
                // off.
                control.Init(Gate, true, Start);
                Assert.False(control.GetCanPlayAudio());
                Assert.False(control.GetPlayAudio());
            }
        }

        [Fact]
        public void CameraGoesToTheFirstEmptyCellAndCellsSwapByDragging()
        {
            using (TestDisk disk = WriteDisk())
            using (var control = new ArchiveReaderControl())
            {
                disk.Open();
                control.Init(ViewProfile.CreateDefaultProfiles(Gate, true).Single(p => p.Name == "2 x 2"), Start, null, SequenceDirection.Forward);

                // Yard fills index 1, the first empty cell after Gate in index 0.
                control.SetEmptyCellCamera(Yard);
                Assert.Equal(new[] { Gate, Yard, Guid.Empty, Guid.Empty }, control.GetCurrentProfile().Cells.Select(cell => cell.CameraID));

                object manager = Field<object>(control, "_matrixManager");
                List<Control> cells = control.GetMatrixControl().Controls.Cast<Control>().ToList();
                // Calling the private drag end directly from cell 0 onto cell 3 swaps their
                // cameras. Gate then sits at index 3 and the selection follows it.
                manager.GetType().GetMethod("DragAndDropEnd", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(manager, new object[] { cells[0], cells[3] });

                Assert.Equal(new[] { Guid.Empty, Yard, Guid.Empty, Gate }, control.GetCurrentProfile().Cells.Select(cell => cell.CameraID));
                Assert.Equal(3, control.GetMatrixControl().SelectedIndex);
                Assert.Equal(Gate, control.SelectedCameraID);
            }
        }

        [Fact]
        public void ZoomStaysWithinItsLimitsAndOnlyAZoomedPictureMoves()
        {
            var glyph = new VideoGlyph(SystemFonts.DefaultFont);
            var frame = new VideoFrame { CameraID = Gate, Time = Start, Data = Stubs.ArchiveWriter.DrawFrame("Gate", Start) };
            Assert.True(glyph.Set(frame, new Rectangle(0, 0, 320, 240)));
            var centre = new Point(160, 120);

            // The picture initially fills the 320 by 240 rectangle, so there is nothing to pan and
            // no smaller zoom to step to.
            Assert.False(glyph.Move(10, 10));
            Assert.False(glyph.ZoomOut(centre));
            int steps = 0;
            while (glyph.ZoomIn(centre))
            {
                steps++;
            }
            // Zooming in from the centre stops after six steps at eight times the size: 320 by 240
            // becomes 2560 by 1920.
            Assert.Equal(6, steps);
            Rectangle zoomed = glyph.GetImageRect();
            Assert.Equal(new Size(2560, 1920), zoomed.Size);
            Assert.True(glyph.Move(10, 10));
            // A pan of 10 moves the picture by about 10 pixels; the range allows for rounding.
            Assert.InRange(glyph.GetImageRect().X - zoomed.X, 9, 11);
            // A huge pan is clamped so the picture's left edge stops at the view's left edge (X =
            // 0). Any further pan in that direction then changes nothing and returns false.
            Assert.True(glyph.Move(100000, 0));
            Assert.Equal(0, glyph.GetImageRect().X);
            Assert.False(glyph.Move(10, 0));

            glyph.ResetZoom();
            Assert.Equal(new Rectangle(0, 0, 320, 240), glyph.GetImageRect());
            // Three bytes are not an image, so Set reports failure.
            Assert.False(glyph.Set(new VideoFrame { Data = new byte[] { 1, 2, 3 } }, Rectangle.Empty));
        }

        [Fact]
        public void CameraPickedInTheDialogGoesIntoTheSelectedCell()
        {
            using (TestDisk disk = WriteDisk())
            using (var form = new Form())
            using (var control = new ArchiveReaderControl { Parent = form })
            {
                disk.Open();
                form.Show();
                control.Init(ViewProfile.CreateDefaultProfiles(Gate, true).Single(p => p.Name == "2 x 2"), Start, null, SequenceDirection.Forward);
                control.GetMatrixControl().SelectedIndex = 1;

                // SelectCamera shows the dialog modally, so the answer is queued first. It selects
                // Yard's tree node and confirms.
                WhenShown<SelectCameraForm>(dialog =>
                {
                    var tree = Field<TreeView>(dialog, "tree");
                    tree.SelectedNode = TreeOperations.FindNode(tree.Nodes, ServerConnectionManager.GetObject<Camera>(Yard));
                    Field<Button>(dialog, "buttonOk").PerformClick();
                });
                Assert.True(control.SelectCamera());

                Assert.Equal(new[] { Gate, Yard, Guid.Empty, Guid.Empty }, control.GetCurrentProfile().Cells.Select(cell => cell.CameraID));
            }

            // The dialogs' trees: 2000 groups ten levels deep, each listed before its parent.
            CameraGroup[] groups = Enumerable.Range(1, 2000).Reverse().Select(id => new CameraGroup { ID = new Guid(id, 0, 0, new byte[8]), GroupID = id > 200 ? new Guid(id - 200, 0, 0, new byte[8]) : Guid.Empty }).ToArray();
            TreeNode root = TreeOperations.BuildTree(groups, new IGroupedObject[0], null, null);
            Assert.Equal(200, root.Nodes.Count);
            // All 2000 groups end up in the tree even though parents arrive after their children.
            Assert.Equal(2000, TreeOperations.GetAllNodes(root.Nodes).Count());
        }

        [Fact]
        public void CamerasCheckedInTheDialogAreKeptThroughASearch()
        {
            using (TestDisk disk = WriteDisk())
            {
                disk.Open();
                WhenShown<SelectCamerasForm>(dialog =>
                {
                    var tree = Field<TreeView>(dialog, "tree");
                    // Yard is checked before the search text filters the tree. OK must still
                    // report it although the filter changes the shown nodes.
                    TreeOperations.FindNode(tree.Nodes, ServerConnectionManager.GetObject<Camera>(Yard)).Checked = true;
                    Field<ToolStripTextBox>(dialog, "textFind").Text = "ya";
                    Field<Button>(dialog, "buttonOk").PerformClick();
                });

                // Gate was preselected. Sorting on id != Gate puts Gate first, because false sorts
                // before true, so the comparison ignores the returned order.
                Assert.Equal(new[] { Gate, Yard }, ArchiveCameraSelector.SelectCameraIds(null, new List<Guid> { Gate }).OrderBy(id => id != Gate));
            }
        }

        [Fact]
        public void GoToOpensTheChosenDateAndTime()
        {
            using (TestDisk disk = WriteDisk())
            using (var control = new ArchiveReaderControl())
            {
                disk.Open();
                control.Init(Gate, false, Start);
                // GoToDateTime starts from the time shown, so the reader must reach Start before
                // the dialog is used.
                WaitUntil(() => control.CurrentTime == Start);

                WhenShown<ArchiveGoToForm>(dialog =>
                {
                    Field<DateTimePicker>(dialog, "pickerTime").Value = Start.AddSeconds(5);
                    Field<Button>(dialog, "buttonOk").PerformClick();
                });
                control.GoToDateTime();

                WaitUntil(() => control.CurrentTime == Start.AddSeconds(5));
            }
        }

        [Fact]
        public void SpeedPopUpSetsTheReadersSpeed()
        {
            using (TestDisk disk = WriteDisk())
            using (var control = new HistoryControl())
            {
                disk.Open();
                control.InitTime(Gate, Start, false);
                var toolbar = Field<HistoryPlayToolbar>(control, "toolStrip");

                Field<ToolStripButton>(toolbar, "buttonSpeed").PerformClick();
                // The speed button opens a non-modal pop-up, found among open forms; disposing it
                // ends the using block.
                using (ArchiveSpeedForm popUp = Application.OpenForms.OfType<ArchiveSpeedForm>().Single())
                {
                    Field<TrackBar>(popUp, "trackBar").Value = 24;
                }

                // A trackbar value of 24 gives speed 4, which the button shows with two decimals
                // as 4.00x.
                Assert.Equal(4, Field<ArchiveReaderControl>(control, "archiveReader").Speed);
                Assert.Equal("4.00x", Field<ToolStripButton>(toolbar, "buttonSpeed").Text);
            }
        }

        [Fact]
        public void SnapshotIsSavedAsTheFrameShownAndCopiedAsAnImageOfItsOwn()
        {
            using (TestDisk disk = WriteDisk())
            using (var control = new HistoryControl())
            using (var menu = new HistoryExportMenu())
            using (var shown = new Bitmap(new MemoryStream(Stubs.ArchiveWriter.DrawFrame("Gate", Start.AddSeconds(3)))))
            {
                disk.Open();
                menu.SetHistoryControl(control);
                control.InitTime(Gate, Start.AddSeconds(3), false);
                // The save item is enabled only once a frame is shown, so both are awaited before
                // clicking.
                WaitUntil(() => Field<ToolStripMenuItem>(menu, "buttonSave").Enabled && control.GetCurrentImageCopy() != null);
                Directory.CreateDirectory(ImageExportHelper.ExportFolder);
                // Listing the folder's files first lets the new snapshot be found as the one file
                // that was not there before.
                string[] before = Directory.GetFiles(ImageExportHelper.ExportFolder);

                Field<ToolStripMenuItem>(menu, "buttonSave").PerformClick();
                string saved = Directory.GetFiles(ImageExportHelper.ExportFolder).Except(before).Single();
                try
                {
                    using (var snapshot = new Bitmap(saved))
                    {
                        Assert.Equal(ImageFormat.Jpeg, snapshot.RawFormat);
                        Assert.Equal(shown.Size, snapshot.Size);
                        // JPEG is lossy, so the green channel of the sampled pixel is allowed to
                        // differ by up to 8.
                        Assert.InRange(snapshot.GetPixel(40, 20).G - shown.GetPixel(40, 20).G, -8, 8);
                    }
                }
                finally
                {
                    File.Delete(saved);
                }

                Field<ToolStripMenuItem>(menu, "buttonCopy").PerformClick();
                // Pending window messages are handled so the copy is on the clipboard before xclip
                // reads it.
                Application.DoEvents();
                var reader = Process.Start(new ProcessStartInfo("xclip", "-selection clipboard -t BITMAP -o") { UseShellExecute = false, RedirectStandardOutput = true });
                var read = new MemoryStream();
                // The output is drained while xclip runs, so a full pipe cannot stop it from
                // exiting.
                Task copying = reader.StandardOutput.BaseStream.CopyToAsync(read);
                WaitUntil(() => reader.HasExited);
                copying.Wait();
                read.Position = 0;
                // The clipboard's BITMAP data is read back as a binary-serialized Bitmap.
                using (var copy = (Bitmap)new BinaryFormatter().Deserialize(read))
                {
                    Assert.Equal(shown.Size, copy.Size);
                }
            }
        }

        [Fact]
        public void VideoExportWritesTheFramesOfThePeriodAsAnAvi()
        {
            using (TestDisk disk = WriteDisk())
            {
                disk.Open();
                string file = Path.Combine(disk.Name, "video.avi");
                // Frames at Start plus 2, 3, 4, 5 and 6 seconds fall in the period, so five frames
                // are exported.
                var configuration = new VideoExportConfiguration(Gate, Start.AddSeconds(2), Start.AddSeconds(6), new Size(320, 240));
                using (var wizard = new VideoExportWizard(null, configuration) { FileName = file })
                {
                    Assert.Equal(5, wizard.Export());
                }

                byte[] avi = File.ReadAllBytes(file);
                Assert.Equal("RIFF", Encoding.ASCII.GetString(avi, 0, 4));
                // Offsets 48, 64 and 68 are the total frame count, width and height in the AVI
                // main header, which follows the RIFF header, the hdrl LIST header and the avih
                // chunk header.
                Assert.Equal(5, BitConverter.ToInt32(avi, 48));
                Assert.Equal(320, BitConverter.ToInt32(avi, 64));
                Assert.Equal(240, BitConverter.ToInt32(avi, 68));
                int chunks = 0;
                // IndexOf returns -1 when nothing more is found, so adding 1 ends the loop at 0;
                // otherwise the search resumes one character past the match.
                for (int i = 0; (i = Encoding.ASCII.GetString(avi).IndexOf("00dc", i, StringComparison.Ordinal) + 1) > 0; chunks++)
                {
                }
                // Each frame's 00dc tag appears twice: once on its data chunk and once in its
                // index entry.
                Assert.Equal(5 * 2, chunks);
            }
        }

        [Fact]
        public void VideoExportRefusesAReversedPeriodAndWritesNothingWithoutFrames()
        {
            using (TestDisk disk = WriteDisk())
            {
                disk.Open();
                string file = Path.Combine(disk.Name, "video.avi");
                using (var wizard = new VideoExportWizard(null, new VideoExportConfiguration(Gate, Start.AddSeconds(6), Start.AddSeconds(2), Size.Empty)) { FileName = file })
                {
                    string warning = null;
                    // The warning is the only modal form shown here, so any Form type matches it.
                    // Its caption is recorded and the box is closed.
                    WhenShown<Form>(box =>
                    {
                        warning = box.Text;
                        box.Close();
                    });
                    wizard.Show();
                    wizard.AcceptButton.PerformClick();

                    Assert.Equal(wizard.Text, warning);
                }

                // The hour after the recording holds no frames, so the export reports 0 and no
                // file is created.
                using (var wizard = new VideoExportWizard(null, new VideoExportConfiguration(Gate, Start.AddHours(1), Start.AddHours(2), Size.Empty)) { FileName = file })
                {
                    Assert.Equal(0, wizard.Export());
                }
                Assert.False(File.Exists(file));
            }
        }
    }
}
