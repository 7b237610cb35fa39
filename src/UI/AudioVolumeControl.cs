/*
 * Connects a UI slider to the audio manager. Each slider change sets the volume of the group named
 * by ControlName, and if that call returns true it plays a sample for that group through the
 * validators. The listener is added in OnEnable and removed in OnDisable, so it only runs while
 * the component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityPatterns.Factory;

using AudioGame.Managers;
using AudioGame.Audio.ScriptableObjects.Validator;

namespace AudioGame.UI
{
	public class AudioVolumeControl : MonoBehaviour
	{
		[SerializeField]
		[Tooltip("The Unity Slider component to check when the Value changes")]
		protected Slider slider;

		[Header("Audio Samples Settings")]
		[SerializeField]
		[Tooltip("The Component/Script to be validated if an audio sample should be played or not")]
		protected Component componentPlaySampleValidator;

		[SerializeField]
		[Tooltip("Optionally, attach a custom validator to play audio sample here, and override the previous one configured in your IAudioManager singleton")]
		protected MixerGroupValidator customPlaySampleValidator;

		protected IAudioManager audioManager;

		/// <summary>
		/// When this object's name contains "slider" in any case, the parent's name is used
		/// instead, e.g. an object named "MusicSlider" under a parent "Music" gives "Music".
		/// </summary>
		public string ControlName => gameObject.name.ToLower().Contains("slider") ? transform.parent.name : gameObject.name;

		private void Awake()
		{
			if(slider == null)
			{
				slider = GetComponentInChildren<Slider>();
			}

			if (componentPlaySampleValidator == null)
			{
				// Without an assigned validator, the main camera is the component passed to
				// PlaySample.
				componentPlaySampleValidator = Camera.main;
			}

			this.audioManager = FactoryComponent.Get<IAudioManager>(false);
		}

		private void OnEnable()
		{
			if(slider == null)
			{
				return;
			}

			slider.onValueChanged.AddListener(this.ChangeVolume);
		}

		private void OnDisable()
		{
			if (slider == null)
			{
				return;
			}

			slider.onValueChanged.RemoveListener(this.ChangeVolume);
		}

		protected virtual void ChangeVolume(float value)
		{
			if (this.audioManager == null)
			{
				if (Debug.isDebugBuild)
				{
					Debug.LogWarningFormat("An AudioManager gameObject wasn't found in all active scenes. Please, check if an instance of MonoBehaviour that implements {0} exists", nameof(IAudioManager));
				}
				return;
			}

			var hasVolume = this.audioManager.ChangeVolumeOf(this.ControlName, value: value);
			if (hasVolume)
			{
				this.audioManager.PlaySample(this.ControlName, componentPlaySampleValidator, customPlaySampleValidator);
			}
		}
	}
}
