using System;
using System.Windows.Forms;

namespace DorvaTra.Spell
{
    /// <summary>
    /// Shown while the spelling report starts: collects the errors of the whole active document,
    /// turns the report on and closes itself.
    /// </summary>
    public class FInitializationSpellCheck : Form
    {
        public FInitializationSpellCheck()
        {
            Text = "Spelling report";
            Width = 320;
            Height = 100;
            StartPosition = FormStartPosition.CenterScreen;
            Controls.Add(new Label { Text = "Checking the document...", Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleCenter });
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            Checker.AddErrors(CustomRibbon.App.ActiveDocument.Content.SpellingErrors);
            Checker.EnableReport = true;
            Close();
        }
    }
}
