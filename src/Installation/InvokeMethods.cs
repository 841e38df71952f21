/*
 * Sets one property of a WinForms control from any thread. Each public method checks
 * InvokeRequired. On the control's own thread it sets the property at once. From any other thread
 * it posts the matching private setter, through a delegate declared below, with BeginInvoke and
 * returns without waiting. A caller on a worker thread may therefore still read the old value
 * straight after the call.
 */
using System.Drawing;
using System.Windows.Forms;

namespace FirmwareTool.Installation
{
    class InvokeMethods
    {
        public static void InvokeUpdateText(Control controlToHandle, string text)
        {
            // InvokeRequired is true when the caller is not on the thread that created the
            // control's handle.
            if (controlToHandle.InvokeRequired)
            {
                // The object array must match the delegate's parameters in number, order and type,
                // or the posted call fails when it runs.
                controlToHandle.BeginInvoke(new SetControlText(UpdateText), new object[] { controlToHandle, text });
            }
            else
            {
                controlToHandle.Text = text;
            }
        }

        public static void InvokeUpdateEnable(Control controlToHandle, bool enabled)
        {
            if (controlToHandle.InvokeRequired)
            {
                controlToHandle.BeginInvoke(new SetControlEnabled(UpdateEnable), new object[] { controlToHandle, enabled });
            }
            else
            {
                controlToHandle.Enabled = enabled;
            }
        }

        public static void InvokeComboBoxClear( ComboBox cboxToClear )
        {
            if ( cboxToClear.InvokeRequired )
            {
                cboxToClear.BeginInvoke( new ClearComboBoxItems( ClearComboBox ) , new object[] { cboxToClear } );
            }
            else
            {
                cboxToClear.Items.Clear();
            }
        }

        public static void InvokeComboBoxAdd( ComboBox cboxToAdd , string item )
        {
            if ( cboxToAdd.InvokeRequired )
            {
                cboxToAdd.BeginInvoke( new AddComboBoxItems( AddCBoxItem ) , new object[] { cboxToAdd, item } );
            }
            else
            {
                cboxToAdd.Items.Add( item );
            }
        }

        public static void InvokeUpdateForeColor( Control controlToHandle , Color color )
        {
            if ( controlToHandle.InvokeRequired )
            {
                controlToHandle.BeginInvoke( new ChangeControlForeColor( UpdateForeColor ) , new object[] { controlToHandle , color } );
            }
            else
            {
                controlToHandle.ForeColor = color;
            }
        }

        public static void InvokeUpdateSelectedItem( ComboBox cbox , string item )
        {
            // A null combo is ignored here and in the other combo and check box setters. The
            // Control setters above have no such check and throw NullReferenceException for null.
            if ( cbox == null ) return;

            if ( cbox.InvokeRequired )
            {
                cbox.BeginInvoke( new SetComboBoxSelectedItem( UpdateSelectedItem ) , new object[] { cbox , item } );
            }
            else
            {
                // Setting SelectedItem to null clears the selection.
                cbox.SelectedItem = item;
            }
        }

        public static void InvokeUpdateSelectedText( ComboBox cbox , string text )
        {
            if ( cbox == null ) return;

            if ( cbox.InvokeRequired )
            {
                cbox.BeginInvoke( new SetComboBoxSelectedText( UpdateSelectedText ) , new object[] { cbox , text } );
            }
            else
            {
                cbox.SelectedText = text;
            }
        }

        public static void InvokeUpdateSelectedIndex( ComboBox cbox , int index )
        {
            if ( cbox == null ) return;

            if ( cbox.InvokeRequired )
            {
                cbox.BeginInvoke( new SetComboBoxSelectedIndex( UpdateSelectedIndex ) , new object[] { cbox , index } );
            }
            else
            {
                // An index of -1 clears the selection; other values outside the item list throw
                // ArgumentOutOfRangeException.
                cbox.SelectedIndex = index;
            }
        }

        public static void InvokeUpdateCheckBoxCheck( CheckBox checkBox , bool value )
        {
            if ( checkBox == null ) return;

            if ( checkBox.InvokeRequired )
            {
                checkBox.BeginInvoke( new SetCheckBoxCheck( UpdateCheckBoxCheck ) , new object[] { checkBox , value } );
            }
            else
            {
                // Setting Checked raises CheckedChanged when the value changes, which is why
                // callers detach their handlers around this call.
                checkBox.Checked = value;
            }
        }

        #region Delegation Methods
        /// <summary>
        /// Each delegate matches one private setter below, because BeginInvoke takes the target as
        /// a Delegate and its arguments separately.
        /// </summary>
        private delegate void SetControlText(Control controlToHandle, string text);
        private delegate void SetControlEnabled(Control controlToHandle, bool enabled);
        private delegate void ClearComboBoxItems( ComboBox cboxToClear );
        private delegate void AddComboBoxItems( ComboBox cboxToAdd , string item );
        private delegate void ChangeControlForeColor( Control controlToHandle , Color color );
        private delegate void SetComboBoxSelectedItem( ComboBox cbox, string item );
        private delegate void SetComboBoxSelectedText( ComboBox cbox , string text );
        private delegate void SetComboBoxSelectedIndex( ComboBox cbox , int index );
        private delegate void SetCheckBoxCheck( CheckBox checkBox , bool value );
        #endregion
        #region Private Methods
        /// <summary>
        /// These run on the control's thread when posted by BeginInvoke, and repeat the direct
        /// branch of their public counterpart.
        /// </summary>
        private static void UpdateText(Control controlToHandle, string text)
        {
            controlToHandle.Text = text;
        }

        private static void UpdateEnable(Control controlToHandle, bool enabled)
        {
            controlToHandle.Enabled = enabled;
        }

        private static void ClearComboBox(ComboBox cboxToClear)
        {
            cboxToClear.Items.Clear();
        }

        private static void AddCBoxItem(ComboBox cboxToAdd, string item)
        {
            cboxToAdd.Items.Add(item);
        }

        private static void UpdateForeColor(Control controlToHandle, Color color)
        {
            controlToHandle.ForeColor = color;
        }

        private static void UpdateSelectedItem( ComboBox cbox, string item )
        {
            cbox.SelectedItem = item;
        }

        private static void UpdateSelectedText( ComboBox cbox, string text )
        {
            cbox.SelectedText = text;
        }

        private static void UpdateSelectedIndex( ComboBox cbox , int index )
        {
            cbox.SelectedIndex = index;
        }

        private static void UpdateCheckBoxCheck( CheckBox checkBox , bool value )
        {
            checkBox.Checked = value;
        }
        #endregion
    }
}
