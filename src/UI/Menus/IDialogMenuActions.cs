/*
 * Contract for menus that register their handlers, optionally against a given dialog GameObject.
 */
using UnityEngine;

namespace AudioGame.UI.Menus
{
    public interface IDialogMenuActions
    {
        void RegisterHandles(GameObject dialog = null);
    }
}
