// Stand-in for the maker's transport framework: the options control of a protocol, plain
// labelled fields whose values are kept in the settings as "Protocol.Name=value" lines.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Transport.Settings;
using NorleNo.CyAutomation;

namespace NorleNo.Common.Transport.GUI
{
    public class CyTransportOptions : UserControl
    {
        private readonly ICyTransportSettings m_settings;
        private readonly string m_prefix;
        private readonly Dictionary<string, Control> m_fields = new Dictionary<string, Control>();
        private readonly Dictionary<string, Predicate<string>> m_validators = new Dictionary<string, Predicate<string>>();
        private readonly ErrorProvider m_errorProvider = new ErrorProvider();

        public CyTransportOptions(string protocolName, ICyTransportSettings settings)
        {
            m_prefix = protocolName + ".";
            m_settings = settings;
        }

        /// <summary>Raised on every edit of a field.</summary>
        public event EventHandler OnOptionsChanged;

        /// <summary>True when every field holds a value that parses.</summary>
        public bool ValidSettings
        {
            get
            {
                foreach (string name in m_fields.Keys)
                {
                    if (!IsValid(name))
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>The options of a protocol; null for one that has none (USB).</summary>
        public static CyTransportOptions ForProtocol(CyAutoDbgProtocol protocol, ICyTransportSettings settings)
        {
            string name = CyPort.ShortName(protocol);
            CyTransportOptions options = new CyTransportOptions(name, settings);
            switch (protocol)
            {
                case CyAutoDbgProtocol.CyBtldrProtocol_UART:
                    options.AddText("BaudRate", "Baud rate:", "115200", IsPositiveNumber);
                    options.AddChoice("DataBits", "Data bits:", "8", "5", "6", "7", "8");
                    options.AddChoice("Parity", "Parity:", "None", "None", "Odd", "Even");
                    options.AddChoice("StopBits", "Stop bits:", "1", "1", "2");
                    break;
                case CyAutoDbgProtocol.CyBtldrProtocol_FTDI:
                    options.AddText("BaudRate", "Baud rate:", "115200", IsPositiveNumber);
                    break;
                case CyAutoDbgProtocol.CyBtldrProtocol_I2C:
                    options.AddText("Address", "Address:", "0x08", delegate(string text)
                    {
                        byte address;
                        return CyBasic.ParseByteStrict(text, out address) && address > 0 && address < 0x80;
                    });
                    options.AddChoice("Speed", "Speed (kHz):", "100", "50", "100", "400", "1000");
                    break;
                case CyAutoDbgProtocol.CyBtldrProtocol_SPI:
                    options.AddChoice("Mode", "Mode:", "0", "0", "1", "2", "3");
                    options.AddText("Speed", "Speed (kHz):", "1000", IsPositiveNumber);
                    break;
                default:
                    options.Dispose();
                    return null;
            }
            return options;
        }

        public string GetValue(string name)
        {
            return m_fields[name].Text;
        }

        /// <summary>Sets a field by name; an unknown name or a value that does not parse is an error.</summary>
        public CyErr SetValue(string name, string value)
        {
            Control field;
            if (!m_fields.TryGetValue(name, out field))
            {
                return new CyErr(String.Format("Unknown port option {0}. Options: {1}", name, String.Join(", ", m_fields.Keys)));
            }
            if (!m_validators[name](value))
            {
                return new CyErr(String.Format("{0} is not a valid value for {1}", value, name));
            }
            SetText(field, value);
            return CyErr.Ok;
        }

        /// <summary>Writes the fields into the settings.</summary>
        public void SaveSettings()
        {
            List<string> lines = new List<string>();
            foreach (string line in (m_settings.PortOptions ?? "").Split('\n'))
            {
                if (line.Length > 0 && !line.StartsWith(m_prefix))
                {
                    lines.Add(line);
                }
            }
            foreach (KeyValuePair<string, Control> field in m_fields)
            {
                lines.Add(m_prefix + field.Key + "=" + field.Value.Text);
            }
            m_settings.PortOptions = String.Join("\n", lines);
        }

        private void AddText(string name, string label, string defaultValue, Predicate<string> isValid)
        {
            AddField(name, label, new TextBox(), defaultValue, isValid);
        }

        private void AddChoice(string name, string label, string defaultValue, params string[] choices)
        {
            ComboBox box = new ComboBox();
            box.DropDownStyle = ComboBoxStyle.DropDownList;
            box.Items.AddRange(choices);
            AddField(name, label, box, defaultValue, text => Array.IndexOf(choices, text) >= 0);
        }

        private void AddField(string name, string label, Control field, string defaultValue, Predicate<string> isValid)
        {
            m_fields.Add(name, field);
            m_validators.Add(name, isValid);
            string saved = SavedValue(name);
            SetText(field, (saved != null && isValid(saved)) ? saved : defaultValue);
            EventHandler changed = delegate
            {
                m_errorProvider.SetError(field, IsValid(name) ? String.Empty : String.Format("{0} is not valid", label.TrimEnd(':')));
                if (OnOptionsChanged != null)
                {
                    OnOptionsChanged(this, EventArgs.Empty);
                }
            };
            if (field is ComboBox)
            {
                ((ComboBox)field).SelectedIndexChanged += changed;
            }
            else
            {
                field.TextChanged += changed;
            }
            // Fixed places: Mono's ErrorProvider adds its icon to the field's parent.
            int top = 3 + 27 * (m_fields.Count - 1);
            Controls.Add(new Label { Text = label, AutoSize = true, Location = new Point(3, top + 3) });
            field.Location = new Point(90, top);
            Controls.Add(field);
        }

        private static void SetText(Control field, string value)
        {
            if (field is ComboBox)
            {
                ((ComboBox)field).SelectedItem = value;
            }
            else
            {
                field.Text = value;
            }
        }

        private bool IsValid(string name)
        {
            return m_validators[name](m_fields[name].Text);
        }

        private string SavedValue(string name)
        {
            foreach (string line in (m_settings.PortOptions ?? "").Split('\n'))
            {
                if (line.StartsWith(m_prefix + name + "="))
                {
                    return line.Substring(m_prefix.Length + name.Length + 1);
                }
            }
            return null;
        }

        private static bool IsPositiveNumber(string text)
        {
            uint value;
            return UInt32.TryParse(text, out value) && value > 0;
        }
    }
}
