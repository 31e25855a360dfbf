/*
 * Gives the export wizard a fixed camera, starting time range and image size. FillExportParams
 * connects the export parameters to a VideoExportHelper that reads this camera's archive through
 * its server connection. A new helper is made on each FillExportParams call. Its CreateReader
 * opens one local archive reader and returns the helper itself. LoadSequences queries that reader,
 * and Read and Close pass through to it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Mivolor.VMS.Client;
using Mivolor.VMS.Client.VideoExport;
using Mivolor.VMS.Client.VideoExport.Controls;
using Mivolor.VMS.JalraVik.VideoExport.Controls;
using Mivolor.VMS.VideoTools;

namespace Mivolor.VMS.JalraVik {
	internal class VideoExportConfiguration: IVideoExportConfiguration {
		private Guid _cameraId;
		private DateTime _initialFromTime;
		private DateTime _initialToTime;
		private Size _currentImageSize;

		public Guid CameraID {
			get { return _cameraId; }
		}

		public DateTime InitialFromTime {
			get { return _initialFromTime; }
		}

		public DateTime InitialToTime {
			get { return _initialToTime; }
		}

		public bool DisableMp4 {
			get { return false; }
		}

		public Size CurrentImageSize {
			get { return _currentImageSize; }
		}

		public bool IsAudio {
			get { return false; }
        }

        /// <summary>
        /// A new empty list is returned on every read of this property.
        /// </summary>
        public List<Camera> Microphones {
            get { return new List<Camera>();}  
        }

		public VideoExportConfiguration(Guid cameraId, DateTime initialFromTime, DateTime initialToTime, Size currentImageSize) {
			_cameraId = cameraId;
			_initialFromTime = initialFromTime;
			_initialToTime = initialToTime;
			_currentImageSize = currentImageSize;
		}

        public IPeriodPage CreatePeriodPage(VideoExportWizard wizard)
        {
            return null;
        }

		public void FillExportParams(VideoExportParams exportParams) {
			if (exportParams == null) {
				throw new ArgumentNullException();
			}

			Camera camera = ServerConnectionManager.GetObject<Camera>(_cameraId);

			// The helper takes its range from exportParams, so TimeFrom and TimeTo must already be
			// set when this is called.
			VideoExportHelper helper = new VideoExportHelper(_cameraId, exportParams.TimeFrom, exportParams.TimeTo);

			exportParams.CameraID = _cameraId;
			// If the connection manager cannot find the camera, the Intel decoder is turned off.
			exportParams.UseIntelDecoder = camera != null && camera.UseIntelDecoder;
            // Both delegates are bound to the same helper, so sequences are loaded from the reader
            // that CreateReader opened.
            exportParams.CreateReader = helper.CreateReader;
			exportParams.LoadSequences = helper.LoadSequences;
       }
    }


    internal class VideoExportHelper : IArchiveReader {
        private Guid _cameraId;
        private DateTime _timeFrom;
        private DateTime _timeTo;

        private LocalArchiveReader _reader;

        public VideoExportHelper(Guid cameraId, DateTime timeFrom, DateTime timeTo) {
            _cameraId = cameraId;
            _timeFrom = timeFrom;
            _timeTo = timeTo;
        }

        /// <summary>
        /// Only the first call opens a reader, using that call's camera and start time; later calls
        /// reuse it and ignore their arguments until Close clears it.
        /// </summary>
        public IArchiveReader CreateReader(Guid cameraId, DateTime timeFrom) {
            if (_reader == null) {
                ServerConnection connection = ServerConnectionManager.GetConnectionByCameraId(cameraId);
                if (connection == null) {
                    throw new ApplicationException(Properties.Resources.VideoExportWork_NoConnectionToServer);
                }

                _reader = connection.GetArchiveReader();
                _reader.Init(cameraId, timeFrom, SequenceDirection.Forward);
            }

            return this;
        }

        /// <summary>
        /// Until CreateReader has run, this returns an empty list; after that, the camera and range
        /// come from the constructor, not from the arguments.
        /// </summary>
        public List<CameraSequence> LoadSequences(Guid cameraId, DateTime timeFrom, DateTime timeTo) {
            if (_reader == null) {
                return new List<CameraSequence>();
            }

            return _reader.GetSequences(_cameraId, _timeFrom, _timeTo);
        }

        public void SetSpeed(double speed) {
            // no Speed here
        }

        public Frame Read() {
            if (_reader == null) {
                throw new NotInitializedException();
            }

            return _reader.Read(0);
        }

        public void Close() {
            if (_reader != null) {
                // Clearing the field makes Read throw and lets the next CreateReader open a new
                // reader.
                _reader.Close();
                _reader = null;
            }
        }

        public void Ping() {
        }
    }

}
