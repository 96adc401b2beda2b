// Stand-in for Office's ribbon interfaces (Microsoft.Office.Core) and the VSTO runtime
// (Microsoft.Office.Tools), which need Office itself. The host program plays Office's part:
// it makes the add-in, starts and stops it, asks it for its ribbon and shows its task panes.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Microsoft.Office.Core
{
    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    public interface IRibbonUI
    {
        void Invalidate();
        void InvalidateControl(string ControlID);
    }

    public interface IRibbonControl
    {
        string Id { get; }
        string Tag { get; }
    }
}

namespace Microsoft.Office.Tools.Word
{
    /// <summary>What Word hands an add-in when it loads it: its Application.</summary>
    public class ApplicationFactory
    {
        public ApplicationFactory(Microsoft.Office.Interop.Word.Application application)
        {
            Application = application;
        }

        public Microsoft.Office.Interop.Word.Application Application { get; }
    }
}

namespace Microsoft.Office.Tools
{
    public abstract class AddInBase
    {
        public event EventHandler Startup;
        public event EventHandler Shutdown;

        public CustomTaskPaneCollection CustomTaskPanes { get; } = new CustomTaskPaneCollection();

        protected virtual Microsoft.Office.Core.IRibbonExtensibility CreateRibbonExtensibilityObject() => null;

        // The calls that Office makes on a loaded add-in.
        public Microsoft.Office.Core.IRibbonExtensibility RequestRibbon() => CreateRibbonExtensibilityObject();
        public void RaiseStartup() => Startup?.Invoke(this, EventArgs.Empty);
        public void RaiseShutdown() => Shutdown?.Invoke(this, EventArgs.Empty);
    }

    public class CustomTaskPaneCollection : List<CustomTaskPane>
    {
        public CustomTaskPane Add(UserControl control, string title)
        {
            var pane = new CustomTaskPane { Control = control, Title = title };
            Add(pane);
            return pane;
        }
    }

    public class CustomTaskPane
    {
        public UserControl Control { get; set; }
        public string Title { get; set; }
        public bool Visible { get; set; }
    }
}
