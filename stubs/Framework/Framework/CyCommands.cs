// Stand-in for the maker's framework: command IDs, the commands that plugins put into the designer
// application's menus, and the menus they merge into it.
using System;
using System.Collections.Generic;
using System.Drawing;
using ActiproSoftware.UIStudio.Bar;

namespace NorleNo.Framework
{
    /// <summary>Names a command; one instance per category and name, so == compares them.</summary>
    public sealed class CyCommandID
    {
        private static readonly Dictionary<string, CyCommandID> s_ids = new Dictionary<string, CyCommandID>();

        private CyCommandID(string key)
        {
            Key = key;
        }

        public string Key { get; private set; }

        public static CyCommandID ObtainID(string category, string name)
        {
            string key = category + " > " + name;
            lock (s_ids)
            {
                CyCommandID id;
                if (!s_ids.TryGetValue(key, out id))
                {
                    id = new CyCommandID(key);
                    s_ids.Add(key, id);
                }
                return id;
            }
        }
    }

    /// <summary>Commands of the designer application itself.</summary>
    public static class CyCommandIDs
    {
        public static readonly CyCommandID ToolsOptions = CyCommandID.ObtainID("Tools", "Options");
    }

    /// <summary>Names a registered image; equal when category, GUID and name are.</summary>
    public sealed class CyUniqueID
    {
        private readonly Tuple<string, Guid, string> m_key;

        public CyUniqueID(string category, Guid guid, string name)
        {
            m_key = Tuple.Create(category, guid, name);
        }

        public override bool Equals(object obj)
        {
            CyUniqueID other = obj as CyUniqueID;
            return other != null && m_key.Equals(other.m_key);
        }

        public override int GetHashCode()
        {
            return m_key.GetHashCode();
        }
    }

    /// <summary>Handles the commands registered for it.</summary>
    public interface ICyCommandTarget
    {
        void Execute(EventHandler<CyCommandClickedEventArgs> handler, object sender, CyCommandClickedEventArgs e);

        bool IsValid(CyCommandID commandId);
    }

    public class CyCommandClickedEventArgs : EventArgs
    {
    }

    /// <summary>A menu entry; its image is cut from a registered image strip of square images.</summary>
    public class CyButtonCommand : BarCommand
    {
        private CyButtonCommand(CyCommandID id, string text, Image image)
            : base(id.Key, text)
        {
            Image = image;
            CanCustomizeCreate = true;
        }

        public Image Image { get; private set; }

        /// <summary>Whether the user may add the command to menus when customizing them.</summary>
        public bool CanCustomizeCreate { get; set; }

        /// <summary>The framework's command for the ID, created on first use.</summary>
        public static CyButtonCommand Obtain(NorleNoFramework framework, CyCommandID id, string text,
                                             int imageIndex, CyUniqueID imageId)
        {
            return framework.ObtainCommand(id, delegate
            {
                Image strip = framework.ImageStrips[imageId];
                int side = strip.Height;
                Bitmap image = new Bitmap(side, side);
                using (Graphics g = Graphics.FromImage(image))
                {
                    g.DrawImage(strip, new Rectangle(0, 0, side, side),
                                new Rectangle(imageIndex * side, 0, side, side), GraphicsUnit.Pixel);
                }
                return new CyButtonCommand(id, text, image);
            });
        }

        public BarCommandLink CreateCommandLink(bool beginGroup, CyCommandID mergeTarget, BarMergeAction mergeAction)
        {
            return new BarCommandLink(this, mergeTarget.Key, mergeAction);
        }
    }

    /// <summary>A menu that opens from an entry, with the links it holds by default.</summary>
    public class CyPopupButtonCommand : BarCommand
    {
        private CyPopupButtonCommand(CyCommandID id, string text)
            : base(id.Key, text)
        {
            DefaultCommandLinks = new BarCommandLinkCollection();
        }

        public BarCommandLinkCollection DefaultCommandLinks { get; private set; }

        /// <summary>The framework's command for the ID, created on first use.</summary>
        public static CyPopupButtonCommand Obtain(NorleNoFramework framework, CyCommandID id, string text)
        {
            return framework.ObtainCommand(id, delegate { return new CyPopupButtonCommand(id, text); });
        }
    }

    /// <summary>A menu bar whose links a plugin asks to merge into the application's menus.</summary>
    public class CyMenuBar
    {
        public CyMenuBar(string name)
        {
            CommandLinks = new BarCommandLinkCollection();
        }

        public BarCommandLinkCollection CommandLinks { get; private set; }
    }
}
