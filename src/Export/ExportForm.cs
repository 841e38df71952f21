/*
 * Holds the per-file export choices for retain and log files: whether to export each to CSV, the
 * source file, and the destination folder. Each of the six properties raises its own event from
 * its setter. The event fires on every assignment, even when the value is unchanged, so listeners
 * see each write. The public underscore fields back these properties, and writing them directly
 * raises no event.
 */
using System;


namespace FirmwareTool.Export
{
    public class ExportForm
    {
        #region Events

        public event EventHandler RetainCSVExportChanged;
        public event EventHandler RetainCSVTargetChanged;
        public event EventHandler RetainCSVDestinationChanged;
        public event EventHandler LogFileCSVExportChanged;
        public event EventHandler LogFileCSVTargetChanged;
        public event EventHandler LogFileCSVDestinationChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Every set raises RetainCSVExportChanged through OnRetainCSVExportChanged. The other five
        /// properties follow the same pattern with their own events.
        /// </summary>
        public bool RetainCSVExport
        {
            get
            {
                return _retainCSVExport;
            }
            set
            {
                _retainCSVExport = value;
                OnRetainCSVExportChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// ExportFileTreePopulator sets this to the retain file's full path and sets
        /// RetainCSVDestination to the folder that contains it.
        /// </summary>
        public string RetainCSVTarget
        {
            get
            {
                return _retainCSVTarget;
            }
            set
            {
                _retainCSVTarget = value;
                OnRetainCSVTargetChanged(EventArgs.Empty);
            }
        }

        public string RetainCSVDestination
        {
            get
            {
                return _retainCSVDestination;
            }
            set
            {
                _retainCSVDestination = value;
                OnRetainCSVDestinationChanged(EventArgs.Empty);
            }
        }

        public bool LogFileCSVExport
        {
            get
            {
                return _logFileCSVExport;
            }
            set
            {
                _logFileCSVExport = value;
                OnLogFileCSVExportChanged(EventArgs.Empty);
            }
        }

        public string LogFileCSVTarget
        {
            get
            {
                return _logFileCSVTarget;
            }
            set
            {
                _logFileCSVTarget = value;
                OnLogFileCSVTargetChanged(EventArgs.Empty);
            }
        }

        public string LogFileCSVDestination
        {
            get
            {
                return _logFileCSVDestination;
            }
            set
            {
                _logFileCSVDestination = value;
                OnLogFileCSVDestinationChanged(EventArgs.Empty);
            }
        }

        #endregion

        #region Functions

        /// <summary>
        /// Clears all six settings through the properties rather than the fields. All six change
        /// events therefore fire in this order, even for values that were already false or null.
        /// </summary>
        public void ResetForm()
        {
            RetainCSVExport = false;
            RetainCSVTarget = null;
            RetainCSVDestination = null;
            LogFileCSVExport = false;
            LogFileCSVTarget = null;
            LogFileCSVDestination = null;
        }

        #endregion

        #region Trigger Functions

        /// <summary>
        /// The handler is copied to a local before the null check. A subscriber removed between the
        /// check and the call then cannot leave a null delegate to invoke. The other five raisers
        /// use the same pattern, and each is virtual so a subclass can intercept its event.
        /// </summary>
        protected virtual void OnRetainCSVExportChanged(EventArgs e)
        {
            EventHandler handler = RetainCSVExportChanged;
            if(handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnRetainCSVTargetChanged(EventArgs e)
        {
            EventHandler handler = RetainCSVTargetChanged;
            if(handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnRetainCSVDestinationChanged(EventArgs e)
        {
            EventHandler handler = RetainCSVDestinationChanged;
            if(handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnLogFileCSVExportChanged(EventArgs e)
        {
            EventHandler handler = LogFileCSVExportChanged;
            if(handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnLogFileCSVTargetChanged(EventArgs e)
        {
            EventHandler handler = LogFileCSVTargetChanged;
            if(handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnLogFileCSVDestinationChanged(EventArgs e)
        {
            EventHandler handler = LogFileCSVDestinationChanged;
            if(handler != null)
            {
                handler(this, e);
            }
        }

        #endregion

        #region Member Variables

        /// <summary>
        /// Public backing fields: code that assigns these directly skips the change event raised by
        /// the matching property.
        /// </summary>
        public bool _retainCSVExport;
        public string _retainCSVTarget;
        public string _retainCSVDestination;

        public bool _logFileCSVExport;
        public string _logFileCSVTarget;
        public string _logFileCSVDestination;

        #endregion
    }
}
