/*
 * Declares Prism composite events and their payloads for showing the trait creator, reporting
 * changed panel settings, and announcing a removed panel or school year.
 */
using Microsoft.Practices.Prism.Events;

namespace LORVAVEX.Core.Messages
{
    public class ShowTraitCreatorEvent : CompositePresentationEvent<ShowCreatorEventMsg> { }
    /// <summary>
    /// Carries no data, so subscribers react to the event alone.
    /// </summary>
    public class ShowCreatorEventMsg { }

    public class PanelSettingsChangedEvent : CompositePresentationEvent<PanelSettingsChangedMsg> { }
    public class PanelSettingsChangedMsg
    {
        public PanelSettingsChangedMsg(LORVAVEX.Core.Models.IModel source)
        {
            Source = source;
        }

        public LORVAVEX.Core.Models.IModel Source { get; private set; }
        public string Name { get; set; }

        public override string ToString()
        {
            // A null Name prints as "(?)", so the text still reads sensibly when only the source
            // was given.
            return string.Format("PanelSettingsChanged: {0} - {1}", Source, (Name ?? "(?)"));
        }
    }

    public class PanelRemovedEvent : CompositePresentationEvent<PanelRemovedMsg> { }
    public class PanelRemovedMsg
    {
        public LORVAVEX.Core.Models.PanelModel Panel { get; set; }
        public bool ShowDialog { get; set; }
    }

    public class SchoolYearRemovedEvent : CompositePresentationEvent<RemovedSchoolYearMsg> { }
    public class RemovedSchoolYearMsg
    {
        public LORVAVEX.Core.Models.SchoolYear SchoolYear { get; set; }
    }
}
