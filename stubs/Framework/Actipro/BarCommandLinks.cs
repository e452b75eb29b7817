// Stand-in for the commercial menu library (ActiproSoftware.UIStudio.Bar): commands and the links
// that place them in menus, as the framework's menu merge uses them.
using System.Collections.Generic;
using System.Linq;

namespace ActiproSoftware.UIStudio.Bar
{
    /// <summary>Where a merged link goes relative to its merge target.</summary>
    public enum BarMergeAction
    {
        Append,
        Before,
    }

    /// <summary>A command that menus show through links; the key names it.</summary>
    public abstract class BarCommand
    {
        protected BarCommand(string key, string text)
        {
            Key = key;
            Text = text;
        }

        public string Key { get; private set; }

        public string Text { get; private set; }
    }

    /// <summary>A command's place in a menu; when merged, it goes by the link keyed MergeTargetKey.</summary>
    public class BarCommandLink
    {
        public BarCommandLink(BarCommand command, string mergeTargetKey, BarMergeAction mergeAction)
        {
            Command = command;
            MergeTargetKey = mergeTargetKey;
            MergeAction = mergeAction;
        }

        public BarCommand Command { get; private set; }

        public string MergeTargetKey { get; private set; }

        public BarMergeAction MergeAction { get; private set; }

        public virtual BarCommandLink Clone()
        {
            return new BarCommandLink(Command, MergeTargetKey, MergeAction);
        }
    }

    /// <summary>A link that opens a menu of further links.</summary>
    public class BarPopupButtonLink : BarCommandLink
    {
        public BarPopupButtonLink(BarCommand command)
            : base(command, null, BarMergeAction.Append)
        {
            CommandLinks = new BarCommandLinkCollection();
        }

        public BarCommandLinkCollection CommandLinks { get; private set; }

        public override BarCommandLink Clone()
        {
            BarPopupButtonLink clone = new BarPopupButtonLink(Command);
            clone.CommandLinks.AddRange(CommandLinks.CloneToArray());
            return clone;
        }
    }

    public class BarCommandLinkCollection : List<BarCommandLink>
    {
        /// <summary>Copies of the links, for another menu.</summary>
        public BarCommandLink[] CloneToArray()
        {
            return this.Select(link => link.Clone()).ToArray();
        }
    }
}
