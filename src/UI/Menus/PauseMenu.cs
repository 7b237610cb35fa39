/*
 * Adds nothing to Menu and uses its settings behavior as is.
 */
using UnityEngine;

using UnityPatterns.Singleton;
using UnityPatterns.Factory;

using AudioGame.Managers;
using AudioGame.Audio;

namespace AudioGame.UI.Menus
{
	public class PauseMenu : Menu
	{
	}
}
