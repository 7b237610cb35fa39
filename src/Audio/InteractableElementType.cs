namespace AudioGame.Audio
{
    /// <summary>
    /// Defines the type of interactable element
    /// </summary>
    public enum InteractableElementType
    {
        /// <summary>
        /// optional audio element for description before action
        /// </summary>
        DESCRIPTION,
        /// <summary>
        /// for interaction with NPCs and maze gamers
        /// </summary>
        NPC,
        /// <summary>
        /// interaction to pickup items
        /// </summary>
        ITEM,
        /// <summary>
        /// for audios that result in a transition from one scene to another
        /// </summary>
        TRANSITION
    }
}
