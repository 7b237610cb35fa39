/*
 * Connects the game manager to the current Steam account and to the Steam overlay. On enable it
 * passes the account ID to the game manager's save file path, or null when Steam isn't
 * initialized. While the overlay is open it pauses the game, and it resumes when the overlay
 * closes.
 */
using Steamworks;
using UnityEngine;
using UnityEngine.UI;

using UnityPatterns.Singleton;
using UnityPatterns.Factory;

using AudioGame.Managers;
using AudioGame.Audio;
using AudioGame.UnityExtensions;

namespace AudioGame.Steam
{
	public class SteamHelper : MonoBehaviour
	{
		[SerializeField]
		[Tooltip("The GameManager singleton instance. Leave this empty if you're using only one .asset for the whole game")]
		protected GameManager gameManager;

		protected Callback<GameOverlayActivated_t> m_GameOverlayActivated;

		void Awake()
		{
			// An assigned GameManager is initialized here, otherwise one is fetched from the
			// factory; OnEnable needs it set either way.
			if(this.gameManager != null)
			{
				this.gameManager.Init();
			}
			else
			{
				this.gameManager = FactoryComponent.Get<GameManager>(false);
			}
		}

		void OnEnable()
		{
			string accountId = null;
			if (SteamManager.Initialized)
			{
				// Kept in a field so the created callback stays referenced while this component
				// lives.
				m_GameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);

				var steamId = SteamUser.GetSteamID();
				accountId = steamId.GetAccountID().ToString();
			}

			this.gameManager.UpdateSaveFilePath(accountId);
		}

		private void OnGameOverlayActivated(GameOverlayActivated_t pCallback)
		{
			// m_bActive is zero when the overlay closes, so zero maps to RESUME and any other
			// value to PAUSE.
			var action = (pCallback.m_bActive == 0) ? PauseGroupsAction.RESUME : PauseGroupsAction.PAUSE;
			this.gameManager.TooglePause(action);
		}
	}
}
