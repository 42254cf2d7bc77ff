/*
 * A WinForms entry point that shows localized resources and a log-level tree together. Main sets
 * the message domain and locale when it gets three arguments, then runs the form. The constructor
 * applies the localized resources and fills a CustomTreeView from LevelData. The locale has to be
 * set before LevelsForm is constructed, because the resources are applied there.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using LocalizerDotNetAPI;
using LocalizerDotNetWinForms;
using LogManUI2;

namespace WinFormsExample
{
    /// <summary>A form that carries the localizer component (its title and label from LevelsForm.resx, localized)
    /// and a CustomTreeView of the log levels from LevelData.</summary>
    public class LevelsForm : Form
    {
        private readonly IContainer components = new Container();
        private readonly Label label1 = new Label { Dock = DockStyle.Top };
        private readonly CustomTreeView levels = new CustomTreeView { Dock = DockStyle.Fill, DrawMode = TreeViewDrawMode.OwnerDrawText };

        public LevelsForm()
        {
            components.Add(new LocalizerComponent());
            // The resource manager comes back through the out parameter. ApplyResources looks up
            // entries by name: "label1" for the label and "$this" for the form itself.
            LocalizerComponent.GetResourceManager(typeof(LevelsForm), out ComponentResourceManager resources);
            resources.ApplyResources(label1, "label1");
            resources.ApplyResources(this, "$this");

            TreeNode root = levels.Nodes.Add("Levels (default " + LevelData.DefaultLevel + ")");
            foreach (LevelData level in LevelData.LevelArray)
                root.Nodes.Add(level.Value + " " + level.Text + " -> " + (LevelData.FromValue(level.Value)?.ToString() ?? "none"));
            root.Expand();

            // Docking is laid out in reverse add order: the label, added last, takes the top edge
            // and the tree fills the rest.
            Controls.Add(levels);
            Controls.Add(label1);
        }

        [STAThread]
        private static void Main(string[] args)
        {
            // Only exactly three arguments are used: args[2] and args[0] go to
            // SetDefaultMessageDomain, and args[1] is the three-letter locale abbreviation. Any
            // other count keeps the defaults.
            if (args.Length == 3)
            {
                Localizer.SetDefaultMessageDomain(args[2], args[0]);
                Localizer.SetLocaleFromThreeLetterAbbrev(args[1]);
            }
            Application.Run(new LevelsForm());
        }
    }
}
