/*
 * Keeps the splash content hidden until localization finishes initializing, then shows it and
 * starts its timeline if needed. Awake collects the UI elements under the container, or under this
 * object when no active container is set, and leaves out this object's own UI component.
 * LoadNextScene loads the configured scene through the scene loader and logs once it has loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Playables;

using UnityPatterns.Singleton;
using UnityPatterns.Factory;

using AudioGame.Managers;

namespace AudioGame.UI
{
	public class SplashScreen : MonoBehaviour
	{
		[SerializeField]
		protected GameObject containerElements;

		[SerializeField]
		protected SceneReference nextScene;

		[SerializeField]
		protected List<UIBehaviour> uiElements;

		protected int lastElementIndex;

		protected void Awake()
		{
			var currentObject = this.gameObject;

			// Disable the splash screen elements while the localization system isn't finished
			if (this.containerElements != null && this.containerElements.activeInHierarchy)
			{
				this.containerElements.SetActive(false);
				// The container is inactive from here on, so its children are gathered with
				// includeInactive set to true.
				currentObject = this.containerElements;
			}

			// Get UI elements on List if empty
			if (this.uiElements.Count == 0)
			{
				var children = currentObject.GetComponentsInChildren<UIBehaviour>(true);
				this.uiElements = children.ToList();
			}

			// Remove the current (self) component from list
			var currentUiBehaviour = this.GetComponent<UIBehaviour>();
			if (this.uiElements.Contains(currentUiBehaviour))
			{
				this.uiElements.Remove(currentUiBehaviour);
			}
		}

		protected void Start()
		{
			LocalizationManager.Instance.InitializeLocalization(this.OnLoadLocation);
		}

		public virtual void OnLoadLocation()
		{
			if(this.containerElements == null)
			{
				return;
			}

			this.containerElements.SetActive(true);

			// Try to play the timeline at start
			var timeline = this.containerElements.GetComponent<PlayableDirector>();
			// The timeline is skipped if it is set to play on awake or is already playing.
			if(timeline != null && !timeline.playOnAwake && timeline.state != PlayState.Playing)
			{
				timeline.Play();
			}
		}

		public virtual void LoadNextScene()
		{
			SceneLoaderManager.Instance.Load(this.nextScene.ScenePath, onLoad: () =>
			{
				Debug.LogFormat("Scene: '{0}' loaded from: '{1}'", this.nextScene.ScenePath, this.GetType().Name);
			});
		}
	}
}
