using System;
using System.Windows.Forms;
using System.Drawing;

namespace FirmwareTool
{
    /// <summary>
    /// Class to handle the retrival panels. This panel is a visual representation of all the items that can be
    /// retrived from the device.
    /// </summary>
    internal class RetrievalPanelHandler
    {
        #region variables
        // create some colors to mark the status of a download
        private static Color defaultColor = Color.Black;
        /// <summary>
        /// These colours sit in controlBoxColors in declaration order, so index 0 is black, 1 green
        /// and 2 red.
        /// </summary>
        private static Color successfulDownloadColor = Color.Green;
        private static Color failedDownloadColor = Color.Red;

        // create an array of colors to make marking downloads easier
        private static Color[] controlBoxColors = new[]
        {
            defaultColor,
            successfulDownloadColor,
            failedDownloadColor
        };

        // groups used for panel items
        private RetrievePanelGroups retainBinGroup;
        private RetrievePanelGroups factoryFileGroup;
        private RetrievePanelGroups logFileGroup;
        #endregion variables

        #region public functions
        /// <summary>
        /// Set the retain binary retrieval panel group
        /// </summary>
        /// <param name="retainBinGroup">Retain binary panel group reference</param>
        public void SetRetainBinGroup(ref RetrievePanelGroups retainBinGroup)
        {
            // UpdateRetrievePanel reads the group set here, so this setter must run before the
            // first update.
            this.retainBinGroup = retainBinGroup;
        }

        /// <summary>
        /// Set the factory default file retrieval panel group
        /// </summary>
        /// <param name="factoryGroup">Factory default panel group reference</param>
        public void SetFactoryFileGroup(ref RetrievePanelGroups factoryGroup)
        {
            factoryFileGroup = factoryGroup;
        }

        /// <summary>
        /// Set the TFT log retrieval panel group.
        /// </summary>
        /// <param name="logFileGroup">TFT log panel group reference</param>
        public void SetLogFileGroup(ref RetrievePanelGroups logFileGroup)
        {
            this.logFileGroup = logFileGroup;
        }

        /// <summary>
        /// Update the members and the overall panel based on the Praxis device selected
        /// </summary>
        /// <param name="nodeToHandle">node of device to base the panel off of</param>
        public void UpdateRetrievePanel(PraxisDeviceNode nodeToHandle)
        {
            // Each group is refreshed from the same node. The node's retrieveForm,
            // retrieveResultForm and DeviceType are dereferenced without checks, so they must not
            // be null.
            UpdateRetBinGroup(nodeToHandle);
            UpdateFactoryFileGroup(nodeToHandle);
            UpdateTFTLogGroup(nodeToHandle);
        }
        #endregion public functions

        #region private functions
        #region update funcs
        /// <summary>
        /// Update the retain file panel group based on the Praxis device selected
        /// </summary>
        /// <param name="nodeToHandle">node of device to read from</param>
        private void UpdateRetBinGroup(PraxisDeviceNode nodeToHandle)
        {
            // The check box shows the node's saved choice without running its CheckedChanged
            // handler, so the refresh is not treated as a user edit.
            CheckBoxNoTriggerChange(ref retainBinGroup.inputCheckBox,
                retainBinGroup.checkBoxHandler,
                nodeToHandle.retrieveForm.retrieveRetainBinary);

            // The as-cast yields null when the control is not a TextBox. The Invoke helpers return
            // early on null, so the text and colour steps are then skipped.
            TextBox textBoxToSet = retainBinGroup.inputFileControl as TextBox;

            InvokeChangeText(textBoxToSet, nodeToHandle.retrieveForm.retainBinaryDestination);

            // The result value indexes controlBoxColors, so it must be 0, 1 or 2 (black, green,
            // red); any other value throws IndexOutOfRangeException.
            InvokeForeColorChange(textBoxToSet,
                controlBoxColors[nodeToHandle.retrieveResultForm.retainBinFile]);

            // The comparison is exact and case-sensitive. An unknown device disables the whole
            // group whatever its file info says; otherwise DeviceFileInfo decides whether this
            // file can be retrieved.
            if (nodeToHandle.DeviceType.Equals("Device Unknown"))
            {
                InvokeControlEnable(retainBinGroup.memberPanel, false);
            }
            else
            {
                DeviceFileInformation devInfo = nodeToHandle.DeviceFileInfo;
                InvokeControlEnable(retainBinGroup.memberPanel, devInfo.retainFile);
            }
        }

        /// <summary>
        /// Update the factory default file panel group based on the Praxis device selected
        /// </summary>
        /// <param name="nodeToHandle">node of device to read from</param>
        private void UpdateFactoryFileGroup(PraxisDeviceNode nodeToHandle)
        {
            CheckBoxNoTriggerChange(ref factoryFileGroup.inputCheckBox,
                factoryFileGroup.checkBoxHandler,
                nodeToHandle.retrieveForm.FactoryDefaultFile);

            TextBox textBoxToSet = factoryFileGroup.inputFileControl as TextBox;

            InvokeChangeText(textBoxToSet, nodeToHandle.retrieveForm.FactoryDefaultDestination);

            InvokeForeColorChange(textBoxToSet, controlBoxColors[nodeToHandle.retrieveResultForm.FactoryDefaultFile]);

            // Same rule as the retain group: an unknown device always disables the panel.
            if (nodeToHandle.DeviceType.Equals("Device Unknown"))
            {
                InvokeControlEnable(factoryFileGroup.memberPanel, false);
            }
            else
            {
                DeviceFileInformation devInfo = nodeToHandle.DeviceFileInfo;
                InvokeControlEnable(factoryFileGroup.memberPanel, devInfo.FactoryFile);
            }
        }

        /// <summary>
        /// Update the TFT log file based on the Praxis device being selected.
        /// </summary>
        /// <param name="nodeToHandle">node of device to read from</param>
        private void UpdateTFTLogGroup(PraxisDeviceNode nodeToHandle)
        {
            CheckBoxNoTriggerChange(ref logFileGroup.inputCheckBox,
                logFileGroup.checkBoxHandler,
                nodeToHandle.retrieveForm.retrieveLogFile);

            TextBox textBoxToSet = logFileGroup.inputFileControl as TextBox;

            InvokeChangeText(textBoxToSet, nodeToHandle.retrieveForm.logFileDestination);

            InvokeForeColorChange(textBoxToSet,
                controlBoxColors[nodeToHandle.retrieveResultForm.logFile]);

            // Same rule as the retain group: an unknown device always disables the panel.
            if (nodeToHandle.DeviceType.Equals("Device Unknown"))
            {
                InvokeControlEnable(logFileGroup.memberPanel, false);
            }
            else
            {
                DeviceFileInformation devInfo = nodeToHandle.DeviceFileInfo;
                InvokeControlEnable(logFileGroup.memberPanel, devInfo.logFile);
            }
        }
        #endregion update funcs

        #region check change without triggering the checkbox change event
        /// <summary>
        /// function to change the checkbox value without triggering to corresponding
        /// checkbox change event function
        /// </summary>
        /// <param name="checkBoxToHandle">checkbox to change</param>
        /// <param name="checkBoxHandler">checkbox event handler to turn off</param>
        /// <param name="value">value to set the checkbox to</param>
        private void CheckBoxNoTriggerChange(ref CheckBox checkBoxToHandle, EventHandler checkBoxHandler, bool value)
        {
            // The handler is removed so the assignment does not reach it. Removing a handler that
            // is not subscribed does nothing, and the handler is always re-added afterwards. Off
            // the UI thread all three steps are posted there together, so the posted change
            // still runs without the handler.
            if (checkBoxToHandle.InvokeRequired)
            {
                CheckBox checkBox = checkBoxToHandle;
                checkBox.BeginInvoke((MethodInvoker)delegate { CheckBoxNoTriggerChange(ref checkBox, checkBoxHandler, value); });
                return;
            }
            checkBoxToHandle.CheckedChanged -= checkBoxHandler;
            InvokeCheckChange(checkBoxToHandle, value);
            checkBoxToHandle.CheckedChanged += checkBoxHandler;
        }
        #endregion

        #region functions to change control values to be used in Control.Invoke
        /// <summary>
        /// Function to change the text of a window form control
        /// </summary>
        /// <param name="controlToHandle">control to change</param>
        /// <param name="text">text to set</param>
        private void ChangeControlText(Control controlToHandle, string text)
        {
            controlToHandle.Text = text;
        }

        /// <summary>
        /// Function to change the check mark of a windows form control
        /// </summary>
        /// <param name="controlToHandle">control to change</param>
        /// <param name="checkState">checkstate to set</param>
        private void CheckChange(CheckBox controlToHandle, bool checkState)
        {
            controlToHandle.Checked = checkState;
        }

        /// <summary>
        /// Function to enable/disable a windows form control
        /// </summary>
        /// <param name="controlToHandle">control to be enabled/disabled</param>
        /// <param name="enabledState">desired state of control</param>
        private void EnableControl(Control controlToHandle, bool enabledState)
        {
            controlToHandle.Enabled = enabledState;
        }

        /// <summary>
        /// Function to change the fore color of a windows form control
        /// </summary>
        /// <param name="controlToHandle">control to change</param>
        /// <param name="color">color to set</param>
        private void ForeColorChange(Control controlToHandle, Color color)
        {
            controlToHandle.ForeColor = color;
        }
        #endregion
        #region invokes for the functions used for updating the panel
        #region function pointer (delegate) declarations 
        /// <summary>
        /// These signatures match the setter methods above so those methods can be wrapped and
        /// passed to BeginInvoke.
        /// </summary>
        private delegate void ChangeControlTextDelegate(Control controlToHandle, string text);

        private delegate void CheckChangeDelegate(CheckBox controlToHandle, bool checkState);

        private delegate void ControlEnableDelegate(Control controlToHandle, bool enabledState);

        private delegate void ForeColorChangeDelegate(Control controlToHandle, Color color);
        #endregion function pointer (delegate) declarations

        #region function to handle thread safe calls of methods
        /// <summary>
        /// function to change the control text in a thread safe manner if needed
        /// </summary>
        /// <param name="controlToHandle">control to change text</param>
        /// <param name="text">text to set</param>
        private void InvokeChangeText(Control controlToHandle, string text)
        {
            // A null control is ignored, so callers can pass an as-cast result straight in.
            if (controlToHandle == null) return;

            // BeginInvoke posts the change to the UI thread and returns at once, so the control
            // may not have changed yet when this method returns.
            if (controlToHandle.InvokeRequired)
            {
                controlToHandle.BeginInvoke(new ChangeControlTextDelegate(ChangeControlText), new object[]
                {
                    controlToHandle,
                    text
                });
            }
            else
            {
                controlToHandle.Text = text;
            }
        }

        /// <summary>
        /// function to change the control check mark in a thread safe manner if needed
        /// </summary>
        /// <param name="controlToHandle">control to change check mark</param>
        /// <param name="checkState">check state to set</param>
        private void InvokeCheckChange(CheckBox controlToHandle, bool checkState)
        {
            // A null check box is ignored.
            if (controlToHandle == null) return;
            // Off the UI thread the new state is applied later, when the message loop runs the
            // posted call.
            if (controlToHandle.InvokeRequired)
            {
                controlToHandle.BeginInvoke(new CheckChangeDelegate(CheckChange), new object[]
                {
                    controlToHandle,
                    checkState
                });
            }
            else
            {
                controlToHandle.Checked = checkState;
            }
        }

        /// <summary>
        /// function to change the control enabled state in a thread safe manner if needed
        /// </summary>
        /// <param name="controlToHandle">control to enabled or disable</param>
        /// <param name="enabledState">enabled state to set</param>
        private void InvokeControlEnable(Control controlToHandle, bool enabledState)
        {
            // A null control is ignored. This is the same posting rule as InvokeChangeText.
            if (controlToHandle == null) return;
            if (controlToHandle.InvokeRequired)
            {
                controlToHandle.BeginInvoke(new ControlEnableDelegate(EnableControl), new object[]
                {
                    controlToHandle,
                    enabledState
                });
            }
            else
            {
                controlToHandle.Enabled = enabledState;
            }
        }

        /// <summary>
        /// function to change the control text color in a thread safe manner if needed
        /// </summary>
        /// <param name="controlToHandle">control to change color</param>
        /// <param name="color">color to set it to</param>
        private void InvokeForeColorChange(Control controlToHandle, Color color)
        {
            // A null control is ignored. This is the same posting rule as InvokeChangeText.
            if (controlToHandle == null) return;
            if (controlToHandle.InvokeRequired)
            {
                controlToHandle.BeginInvoke(new ForeColorChangeDelegate(ForeColorChange), new object[]
                {
                    controlToHandle,
                    color
                });
            }
            else
            {
                controlToHandle.ForeColor = color;
            }
        }
        #endregion function to handle thread safe calls of methods
        #endregion invokes for the functions used for updating the panel
        #endregion private functions
    }
}
