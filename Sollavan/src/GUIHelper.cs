/*
 * Shows message boxes through MessageBoxEx by translating the application's MessageType and
 * MessageButtons values into WinForms icons and buttons, and for one method translating the user's
 * DialogResult back into a MessageResult. A MainGUI form stored by BindToGUI is passed as the
 * owner of bound messages, while ShowUnboundMessage passes no owner and can be used before any
 * form exists. The combo-box helper does not touch this shared state.
 */
using System;
using System.Windows.Forms;
using APICommon.Common;
using Core;

namespace Sollavan
{
    public static class GUIHelper
    {
        /// <summary>
        /// Owner form for bound messages; it stays null until BindToGUI runs, and each later call
        /// replaces it.
        /// </summary>
        private static MainGUI _mainGUI;

        public static void BindToGUI(MainGUI gui)
        {
            _mainGUI = gui;
        }

        /// <summary>
        /// Blocks until the user answers, then maps Yes, No, OK or Cancel to the matching
        /// MessageResult; any other DialogResult throws NotImplementedException.
        /// </summary>
        public static MessageResult ShowMessageAndGetResponse(string title, string message,
            MessageType type, MessageButtons buttons)
        {
            MessageBoxIcon messageButtons = SetMessageBoxType(type);
            MessageBoxButtons buttonsToDisplay = SetMessageBoxButtons(buttons);
            DialogResult userResponse = MessageBoxEx.Show(_mainGUI, message, title, buttonsToDisplay,
                messageButtons);
            switch (userResponse)
            {
                case DialogResult.Yes:
                    return MessageResult.Yes;
                case DialogResult.No:
                    return MessageResult.No;
                case DialogResult.OK:
                    return MessageResult.Ok;
                case DialogResult.Cancel:
                    return MessageResult.Cancel;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Uses the same lookups as ShowMessageAndGetResponse but discards the DialogResult, so
        /// only an unmapped type or button value can throw here.
        /// </summary>
        public static void ShowMessage(string title, string message,
            MessageType type, MessageButtons buttons)
        {
            MessageBoxIcon messageButtons = SetMessageBoxType(type);
            MessageBoxButtons buttonsToDisplay = SetMessageBoxButtons(buttons);
            MessageBoxEx.Show(_mainGUI, message, title, buttonsToDisplay, messageButtons);
        }

        /// <summary>
        /// Passes no owner form, which is why Program uses it for the already-running warning
        /// before any MainGUI is created.
        /// </summary>
        public static void ShowUnboundMessage(string title, string message,
            MessageType type, MessageButtons buttons)
        {
            MessageBoxIcon messageButtons = SetMessageBoxType(type);
            MessageBoxButtons buttonsToDisplay = SetMessageBoxButtons(buttons);
            MessageBoxEx.Show(message, title, buttonsToDisplay, messageButtons);
        }


        /// <summary>
        /// Any MessageType value other than the four listed throws NotImplementedException, and
        /// callers run this before the box is shown.
        /// </summary>
        private static MessageBoxIcon SetMessageBoxType(MessageType type)
        {
            switch (type)
            {
                case MessageType.Error:
                    return MessageBoxIcon.Hand;
                case MessageType.Information:
                    return MessageBoxIcon.Asterisk;
                case MessageType.Question:
                    return MessageBoxIcon.Question;
                case MessageType.Exclamation:
                    return MessageBoxIcon.Warning;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Callers map the icon first, so an unmapped MessageType fails before the buttons are
        /// checked.
        /// </summary>
        private static MessageBoxButtons SetMessageBoxButtons(MessageButtons buttons)
        {
            switch (buttons)
            {
                case MessageButtons.YesNo:
                    return MessageBoxButtons.YesNo;
                case MessageButtons.YesNoCancel:
                    return MessageBoxButtons.YesNoCancel;
                case MessageButtons.Ok:
                    return MessageBoxButtons.OK;
                case MessageButtons.OkCancel:
                    return MessageBoxButtons.OKCancel;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// This method looks through the items in a combobox to find the one with
        /// the specified Value, then selects it on the combobox.
        /// </summary>
        public static void SelectAppropriateComboBoxOption(ComboBox comboBox,
            string valueToSelect)
        {
            // The foreach casts every item to DropDownOption, so an item of another type throws
            // InvalidCastException once reached; the first matching Value wins, and when none
            // matches the current selection is left unchanged.
            foreach (DropDownOption option in comboBox.Items){
                if (option.Value.Equals(valueToSelect)){
                    comboBox.SelectedItem = option;
                    break;
                }
            }
        }
    }
}
