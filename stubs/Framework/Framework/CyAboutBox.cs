// Stand-in for the maker's framework: the About dialog, listing the loaded plugins.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace NorleNo.Framework
{
    public class CyAboutBox : Form
    {
        private readonly ListView m_list;

        public CyAboutBox(IEnumerable<ICyPlugin> plugins)
        {
            Text = "About";
            ClientSize = new Size(600, 240);
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;

            m_list = new ListView();
            m_list.View = View.Details;
            m_list.FullRowSelect = true;
            m_list.Location = new Point(12, 12);
            m_list.Size = new Size(576, 182);
            m_list.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_list.Columns.Add("Name", 150);
            m_list.Columns.Add("Version", 80);
            m_list.Columns.Add("Company", 90);
            m_list.Columns.Add("Description", 250);
            foreach (ICyPlugin plugin in plugins)
            {
                CyPluginInfo info = plugin.PluginInfo;
                m_list.Items.Add(new ListViewItem(new string[]
                    { info.Name, info.Version.ToString(), info.Company, info.Description }));
            }

            Button ok = new Button();
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            ok.Location = new Point(513, 205);
            ok.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            Controls.Add(m_list);
            Controls.Add(ok);
            AcceptButton = ok;
            CancelButton = ok;
        }
    }
}
