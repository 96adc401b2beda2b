/*
 * Provides static UI helpers: starting a path as a process, showing a custom modal dialog in place
 * of a MessageBox, releasing COM objects, and loading name/value terms from an embedded JSON
 * resource. BrowseItem routes launch failures to ShowMessage. GetACTerms deserializes into the
 * ACTerms wrapper, whose list holds ACTerm entries.
 */
using Newtonsoft.Json;
using DorvaTra.UI.ViewModels;
using DorvaTra.UI.Views;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace DorvaTra.Utility
{
    class TorrivioUtility
    {
        public static void BrowseItem(string fullFilePath)
        {
            try
            {
                Process.Start(fullFilePath);
            }
            catch (Exception ex)
            {
                // A failed start is shown as an error dialog and not rethrown, so callers never
                // see the exception.
                ShowMessage(ex.Message, MessageBoxIcon.Error);
            }
        }
        public static void ShowMessage(string message, MessageBoxIcon icon)
        {
            TorrivioMessageBox msgb = new TorrivioMessageBox();
            string MessageType = "Information";
            // Maps the icon to the type string the view model takes. Icons not listed, such as
            // None, fall to default and show as Warning.
            switch (icon)
            {
                case MessageBoxIcon.Error:
                    MessageType = "Error";
                    break;
                case MessageBoxIcon.Information:
                    MessageType = "Information";
                    break;
                case MessageBoxIcon.Question:
                    MessageType = "Question";
                    break;
                case MessageBoxIcon.Warning:
                    MessageType = "Warning";
                    break;
                default:
                    MessageType = "Warning";
                    break;
            }
            TorrivioMessageBoxViewModel torrivioMessageBoxViewModel = new TorrivioMessageBoxViewModel(message, MessageType);
            msgb.DataContext = torrivioMessageBoxViewModel;
            // Blocks until the user closes the dialog.
            msgb.ShowDialog();
        }
        public static void ReleaseComObject(Object obj)
        {
            // Null and non-COM objects are ignored.
            if ((obj != null) && Marshal.IsComObject(obj))
            {
                Marshal.ReleaseComObject(obj);
                GC.Collect();
            }
        }

        public static List<ACTerm> GetACTerms()
        {
            List<ACTerm> aCTerms = new List<ACTerm>();
            byte[] resourceBytes = DorvaTra.Properties.Resources.TorrivioACTerm;
            ACTerms acterms = JsonConvert.DeserializeObject<ACTerms>(Encoding.UTF8.GetString(resourceBytes));
            // If deserialization gives null or an empty list, the empty list made above is
            // returned instead.
            if (acterms != null)
            {
                if(acterms.ACTerm.Count > 0)
                {
                    aCTerms = acterms.ACTerm;
                }
            }
            return aCTerms;
        }       
    }

    public class ACTerm
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class ACTerms
    {
        /// <summary>
        /// Holds the array under the JSON key "ACTerm", for example
        /// {"ACTerm":[{"Name":"a","Value":"b"}]}.
        /// </summary>
        public List<ACTerm> ACTerm { get; set; }
    }

    
}
