using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using FMOD.Studio;

namespace AudioGame.MiddlewareExtensions
{
    public static class FMODExtensions
    {
        /// <summary>
        /// The ref parameter lets the struct be used without a copy; an invalid instance gives
        /// count 0 and an empty list.
        /// </summary>
        public static List<FMODDescription> GetDescriptions(this ref EventInstance eventInstance)
        {
            List<FMODDescription> playbackParams = new List<FMODDescription>();
            // Get a description object of this event
            eventInstance.getDescription(out EventDescription description);
            // Get fmod audio params count
            description.getParameterDescriptionCount(out int count);
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    description.getParameterDescriptionByIndex(i, out PARAMETER_DESCRIPTION paramDescription);
                    playbackParams.Add(new FMODDescription
                    {
                        eventDescription = description,
                        parameterDescription = paramDescription
                    });
                }
            }
            return playbackParams;
        }

        public static List<string> GetParameterLabels(this ref EventInstance eventInstance)
        {
            var descriptions = eventInstance.GetDescriptions();
            var instance = eventInstance;
            // Each parameter is asked for the label of its current value on this instance; a
            // parameter without that label gives null.
            return descriptions.Select(description => { instance.getParameterByName(description.parameterDescription.name, out float value); description.eventDescription.getParameterLabelByID(description.parameterDescription.id, (int)value, out var label); return label; }).ToList();
        }
    }
}
