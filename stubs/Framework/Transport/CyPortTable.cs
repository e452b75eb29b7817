// Stand-in for the maker's transport framework: the port list, one row for each channel and each
// of its protocols that the program supports, filtered by the filter settings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Transport.Settings;
using NorleNo.CyAutomation;

namespace NorleNo.Common.Transport.GUI
{
    public class CyPortTable : UserControl
    {
        private readonly List<CyPort> m_ports = new List<CyPort>();
        private readonly ICyProtocolFilterSetting m_filter;
        private readonly ICyPortTableSetting m_tableSettings;
        private readonly ListView m_list = new ListView();
        private CyPort m_selected;
        private bool m_filling;

        public CyPortTable(IList<CyAutoDbgProtocol> protocols, EventHandler<CyPortSelectionChangedArgs> selectionChanged,
            ICyProtocolFilterSetting filterSettings, ICyPortTableSetting tableSettings)
        {
            m_filter = filterSettings;
            m_tableSettings = tableSettings;
            foreach (ICyChannelMgr mgr in CyTransportPlugin.GetAppPlugin().TransportManager.ChannelManagers)
            {
                foreach (ICyTransportChannel channel in mgr.Channels)
                {
                    foreach (CyAutoDbgProtocol protocol in channel.SupportedProtocols)
                    {
                        if (protocols.Contains(protocol))
                        {
                            m_ports.Add(new CyPort(channel, protocol));
                        }
                    }
                }
            }

            m_list.View = View.Details;
            m_list.FullRowSelect = true;
            m_list.MultiSelect = false;
            m_list.HideSelection = false;
            m_list.Dock = DockStyle.Fill;
            m_list.Columns.Add("Port", 220);
            m_list.Columns.Add("Protocol", 80);
            m_list.SelectedIndexChanged += delegate
            {
                if (!m_filling)
                {
                    SelectPort(m_list.SelectedItems.Count > 0 ? (CyPort)m_list.SelectedItems[0].Tag : null);
                }
            };
            Controls.Add(m_list);
            SelectionChanged += selectionChanged;
            ApplyFilter();
        }

        /// <summary>Raised when another port is selected, with the result of acquiring its channel.</summary>
        public event EventHandler<CyPortSelectionChangedArgs> SelectionChanged;

        /// <summary>Shows only the ports that the filter settings let through.</summary>
        public void ApplyFilter()
        {
            m_filling = true;
            m_list.BeginUpdate();
            m_list.Items.Clear();
            foreach (CyPort port in m_ports)
            {
                if (PassesFilter(port))
                {
                    ListViewItem item = new ListViewItem(new string[] { port.Channel.Name, CyPort.ShortName(port.Protocol) });
                    item.Tag = port;
                    m_list.Items.Add(item);
                    item.Selected = port == m_selected;
                }
            }
            m_list.EndUpdate();
            m_filling = false;
            if (m_selected != null && m_list.SelectedItems.Count == 0)
            {
                SelectPort(null);
            }
        }

        /// <summary>Keeps the selected port, to be selected again at the next start.</summary>
        public void SaveSettings()
        {
            m_tableSettings.SelectedDevice = (m_selected != null) ? m_selected.Name : String.Empty;
        }

        /// <summary>Selects the saved port once the list is shown.</summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            foreach (ListViewItem item in m_list.Items)
            {
                item.Selected = ((CyPort)item.Tag).Name == m_tableSettings.SelectedDevice;
            }
        }

        private void SelectPort(CyPort port)
        {
            if (port == m_selected)
            {
                return;
            }
            if (m_selected != null)
            {
                m_selected.Channel.UnacquireChannel();
            }
            m_selected = port;
            CyErr err = (port != null) ? port.Channel.AcquireChannel() : CyErr.Ok;
            if (SelectionChanged != null)
            {
                SelectionChanged(this, new CyPortSelectionChangedArgs(err, port));
            }
        }

        private bool PassesFilter(CyPort port)
        {
            switch (port.Protocol)
            {
                case CyAutoDbgProtocol.CyBtldrProtocol_I2C:
                    return m_filter.FilterShowI2c;
                case CyAutoDbgProtocol.CyBtldrProtocol_SPI:
                    return m_filter.FilterShowSpi;
                case CyAutoDbgProtocol.CyBtldrProtocol_UART:
                    return m_filter.FilterShowUart;
                default:
                    // USB devices: the USB flag, then every vendor and product ID that is set.
                    bool visible = m_filter.FilterShowUsb;
                    foreach (ICyTransportTarget target in port.Channel.Targets)
                    {
                        ICyUsbTarget usb = target as ICyUsbTarget;
                        visible &= usb == null || (MatchesId(m_filter.FilterUsbVid, usb.VendorID) && MatchesId(m_filter.FilterUsbPid, usb.ProductID));
                    }
                    return visible;
            }
        }

        private static bool MatchesId(string filter, ushort id)
        {
            ushort value;
            return String.IsNullOrEmpty(filter) ||
                (UInt16.TryParse(filter, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value) && value == id);
        }
    }
}
