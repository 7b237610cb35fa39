/*
 * Pairs an FMOD Studio event description with one of its parameter descriptions.
 */
using FMOD.Studio;

namespace AudioGame.MiddlewareExtensions
{
    public struct FMODDescription
    {
        public EventDescription eventDescription;
        public PARAMETER_DESCRIPTION parameterDescription;
    }
}
