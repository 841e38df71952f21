/*
 * Pushes a DeviceBIOSForm's stored settings into the BIOS panel's controls. UpdatePanel runs one
 * private updater per group. The first sets the network-settings check box and which group panels
 * are enabled; the rest fill the VLAN, long-cable, edge-port, debug-mode, debug-port and
 * copy-check controls. Bit fields are spread over check-box arrays, one bit per box, and byte
 * codes are matched to combo-box item text. Every check-box write goes through
 * CheckBoxNoTriggerChange, which detaches that box's change handler for the duration of the write.
 */
namespace FirmwareTool.BIOS {
    using FirmwareTool;
    using System;

    internal class BIOSPanelHandler {
        /// <summary>
        /// Each group pairs its controls with their handlers and parent panel, and UpdatePanel
        /// dereferences all seven, so every field must be set before it is called.
        /// </summary>
        public BIOSInputGroup NetworkSettingsPair;
        public EdgePortInputGroup VlanPortGroup;
        public BIOSInputGroup LCSPair;
        public EdgePortInputGroup EdgePortGroup;
        public BIOSInputGroup DebugModePair;
        public EdgePortInputGroup DebugPortsGroup;
        public BIOSInputGroup ProtectCopyCheckPair;

        public void UpdatePanel(DeviceBIOSForm biosForm)
        {
            UpdateNetWorkSettings(biosForm);
            UpdateVlanPortControls(biosForm);
            UpdateLCSCtrls(biosForm);
            UpdateEdgePortControls(biosForm);
            UpdateDebugModeCtrls(biosForm);
            UpdateDebugPortsControls(biosForm);
            UpdateProtectCopyModeCtrls(biosForm);
        }

        private void UpdateNetWorkSettings(DeviceBIOSForm biosForm)
        {
            // The network-settings box is ticked, and the three dependent panels enabled, only
            // when edge port, long cable support and VLAN mode are all on; the debug and
            // copy-check panels stay enabled regardless.
            bool enabled = biosForm.EdgePort && biosForm.LongCableSupport && biosForm.VLANMode;
            CheckBoxNoTriggerChange(NetworkSettingsPair.inputCheckBox, NetworkSettingsPair.checkBoxEventHandler, enabled);
            LCSPair.parentPanel.Enabled = enabled;
            VlanPortGroup.parentPanel.Enabled = enabled;
            EdgePortGroup.parentPanel.Enabled = enabled;
            DebugModePair.parentPanel.Enabled = true;
            DebugPortsGroup.parentPanel.Enabled = true;
            ProtectCopyCheckPair.parentPanel.Enabled = true;
        }

        private void UpdateVlanPortControls(DeviceBIOSForm biosForm)
        {
            // Mask bit i ticks check box i. VLAN_AB_CD gives 12 (binary 1100), ticking boxes 2 and
            // 3; VLAN_ABC_D gives 8, box 3 only; VLAN_ABD_C gives 4, box 2 only. VLAN_ABCD and any
            // byte outside the enum keep 0, clearing every box.
            byte vlanPortMask = 0;
            BIOSVlanMode vlanMode = (BIOSVlanMode)biosForm.VlanPortValue;

            switch (vlanMode)
            {
                case BIOSVlanMode.VLAN_ABCD:
                    vlanPortMask = 0;
                    break;
                case BIOSVlanMode.VLAN_AB_CD:
                    vlanPortMask = 12;
                    break;
                case BIOSVlanMode.VLAN_ABC_D:
                    vlanPortMask = 8;
                    break;
                case BIOSVlanMode.VLAN_ABD_C:
                    vlanPortMask = 4;
                    break;
            }

            for (int i = 0; i < VlanPortGroup.optionCheckBoxes.Length; i++)
            {
                CheckBoxNoTriggerChange(VlanPortGroup.optionCheckBoxes[i], 
                    VlanPortGroup.optionEventHandlers[i],
                    ((vlanPortMask >> i) & 0x1) == 0x1);
            }
        }

        private void UpdateLCSCtrls(DeviceBIOSForm biosForm)
        {
            // The numeric value is compared with each item's display text and the first equal item
            // is selected; if none matches, the current selection is left unchanged.
            var cbox = LCSPair.inputFileControl as System.Windows.Forms.ComboBox;
            var text = biosForm.LongCableSupportValue.ToString();

            for (int i = 0; i < cbox.Items.Count; i++) {
                if (cbox.Items[i].ToString().Equals(text)) {
                    InvokeMethods.InvokeUpdateSelectedIndex(cbox, i);
                    break;
                }
            }
        }

        private void UpdateDebugModeCtrls(DeviceBIOSForm biosForm)
        {
            var cbox = DebugModePair.inputFileControl as System.Windows.Forms.ComboBox;
            // Codes other than 1 and 2, including 0, fall back to the None item.
            var text = "None";

            byte debugVal = biosForm.DebugModeValue;
            switch (debugVal) {
                case 1:
                    text = "Serial ComPort";
                    break;
                case 2:
                    text = "CPU JTAG";
                    break;
            }

            for (int i = 0; i < cbox.Items.Count; i++) {
                if (cbox.Items[i].ToString().Equals(text)) {
                    InvokeMethods.InvokeUpdateSelectedIndex(cbox, i);
                    break;
                }
            }
        }

        private void UpdateProtectCopyModeCtrls(DeviceBIOSForm biosForm)
        {
            var cbox = ProtectCopyCheckPair.inputFileControl as System.Windows.Forms.ComboBox;
            var text = "None";

            // Only code 1 maps to the non-None item; every other code selects None.
            byte copyVal = biosForm.ProtectCopyCheckValue;
            if(copyVal == 1) {
                text = "CalvaTra";
            }
            for (int i = 0; i < cbox.Items.Count; i++) {
                if (cbox.Items[i].ToString().Equals(text)) {
                    InvokeMethods.InvokeUpdateSelectedIndex(cbox, i);
                    break;
                }
            }
        }
            
        /// <summary>
        /// Bit i of EdgePortValue drives box i, so a value of 5 (binary 101) ticks boxes 0 and 2
        /// and clears the rest.
        /// </summary>
        private void UpdateEdgePortControls(DeviceBIOSForm biosForm)
        {
            for(int i = 0; i < EdgePortGroup.optionCheckBoxes.Length; i++) {
                CheckBoxNoTriggerChange(EdgePortGroup.optionCheckBoxes[i], 
                    EdgePortGroup.optionEventHandlers[i], 
                    ((biosForm.EdgePortValue >> i) & 0x1) == 0x1);
            }
        }

        /// <summary>
        /// Same bit-per-box mapping as the edge ports, read from DebugPortsValue.
        /// </summary>
        private void UpdateDebugPortsControls(DeviceBIOSForm biosForm)
        {
            for (int i = 0; i < DebugPortsGroup.optionCheckBoxes.Length; i++) {
                CheckBoxNoTriggerChange(DebugPortsGroup.optionCheckBoxes[i],
                    DebugPortsGroup.optionEventHandlers[i],
                    ((biosForm.DebugPortsValue >> i) & 0x1) == 0x1);
            }
        }

        /// <summary>
        /// Detaching the handler around the write keeps this programmatic change from running it.
        /// That holds only when called on the control's own thread; otherwise the write is queued
        /// and lands after the handler is reattached. Removing a handler that was not subscribed
        /// does nothing, so the handler ends up subscribed either way.
        /// </summary>
        private void CheckBoxNoTriggerChange(System.Windows.Forms.CheckBox checkBoxToHandle, EventHandler checkBoxHandler, bool value)
        {
            checkBoxToHandle.CheckedChanged -= checkBoxHandler;
            InvokeMethods.InvokeUpdateCheckBoxCheck(checkBoxToHandle, value);
            checkBoxToHandle.CheckedChanged += checkBoxHandler;
        }

        /// <summary>
        /// Byte codes cast from VlanPortValue; UpdateVlanPortControls turns each into a check-box
        /// mask.
        /// </summary>
        public enum BIOSVlanMode : byte {
              VLAN_ABCD = 0,
              VLAN_AB_CD = 1,
              VLAN_ABC_D = 2,
              VLAN_ABD_C = 3
        }
    }
}
