// Stand-in for the designer application that hosts plugins (a program of its own, not rebuilt):
// keeps what plugins register and runs a registered command as a menu click does.
using System;
using System.Collections.Generic;
using System.Drawing;
using ActiproSoftware.UIStudio.Bar;

namespace NorleNo.Framework
{
    public class NorleNoFramework
    {
        public static readonly CyCommandID MenuToolsId = CyCommandID.ObtainID("Menu", "Tools");

        private readonly Dictionary<CyCommandID, BarCommand> m_commands = new Dictionary<CyCommandID, BarCommand>();
        private readonly Dictionary<CyCommandID, Tuple<ICyCommandTarget, EventHandler<CyCommandClickedEventArgs>>>
            m_handlers = new Dictionary<CyCommandID, Tuple<ICyCommandTarget, EventHandler<CyCommandClickedEventArgs>>>();
        private readonly List<CyMenuBar> m_menuMerges = new List<CyMenuBar>();

        public NorleNoFramework()
        {
            ImageStrips = new Dictionary<CyUniqueID, Image>();
        }

        /// <summary>Images by ID, for the commands that show them.</summary>
        public Dictionary<CyUniqueID, Image> ImageStrips { get; private set; }

        /// <summary>The menus that plugins asked to merge, in order.</summary>
        public IList<CyMenuBar> MenuMerges
        {
            get { return m_menuMerges.AsReadOnly(); }
        }

        public void RegisterCommandHandler(CyCommandID id, ICyCommandTarget target,
                                           EventHandler<CyCommandClickedEventArgs> handler)
        {
            m_handlers[id] = Tuple.Create(target, handler);
        }

        public void RequestMenuMerge(CyMenuBar menu)
        {
            m_menuMerges.Add(menu);
        }

        /// <summary>
        /// Runs the command as a click on its menu entry does: when its target takes the command,
        /// the target executes the registered handler. False when nothing handled it.
        /// </summary>
        public bool ClickCommand(CyCommandID id)
        {
            Tuple<ICyCommandTarget, EventHandler<CyCommandClickedEventArgs>> entry;
            if (!m_handlers.TryGetValue(id, out entry) || !entry.Item1.IsValid(id))
            {
                return false;
            }
            entry.Item1.Execute(entry.Item2, this, new CyCommandClickedEventArgs());
            return true;
        }

        /// <summary>The command kept under the ID, made by create when there is none yet.</summary>
        internal T ObtainCommand<T>(CyCommandID id, Func<T> create) where T : BarCommand
        {
            BarCommand command;
            if (!m_commands.TryGetValue(id, out command))
            {
                command = create();
                m_commands.Add(id, command);
            }
            return (T)command;
        }
    }
}
