/*
 * When enabled, points the game manager's save file path at the current Steam account, or passes
 * null when Steam isn't initialized. It also has a static helper that deletes a file from Steam
 * Remote Storage.
 */
using Steamworks;
using UnityEngine;

using UnityPatterns.Singleton;
using UnityPatterns.Factory;

using AudioGame.Managers;
using AudioGame.Audio;

namespace AudioGame.Steam
{
	internal class SteamSaveFileHelper : MonoBehaviour
	{
		[SerializeField]
		[Tooltip("The GameManager singleton instance. Leave this empty if you're using only one .asset for the whole game")]
		protected GameManager gameManager;
		private void Awake()
		{
			if (this.gameManager != null)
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
				var steamId = SteamUser.GetSteamID();
				accountId = steamId.GetAccountID().ToString();
			}

			this.gameManager.UpdateSaveFilePath(accountId);
		}

		public static void RemoveSaveFile(string path)
		{
			// Does nothing without an initialized Steam client, and deletes the file only if it
			// exists in remote storage.
			if (!SteamManager.Initialized)
			{
				return;
			}

			if (SteamRemoteStorage.FileExists(path))
			{
				SteamRemoteStorage.FileDelete(path);
			}
		}
	}
}
