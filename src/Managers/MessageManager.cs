/*
 * Spawns message popups under one parent transform. Plain and warning popups are given the
 * configured lifeTime; the button variants, including the star one used for quest notices, are
 * shown without it. On game over, every child of the parent is destroyed, clearing any popups
 * still on screen.
 */
using Classes;
using Interfaces;
using UI.UIParticles;
using UnityEngine;

namespace Managers
{
	public class MessageManager : MonoBehaviour, IGameOverEvent
	{
		public static MessageManager Instance;

		[SerializeField]
		private Transform messagesParent;
		
		[SerializeField] 
		private MessagePopup messagePopup;
		
		[SerializeField] 
		private MessagePopup warningPopup;
		
		[SerializeField] 
		private MessagePopupWithButton messagePopupWithButton;
		
		[SerializeField] 
		private MessagePopupWithButton messagePopupWithButtonStar;
		
		[SerializeField] 
		private float lifeTime;

		private void Awake()
		{
			if (Instance == null) 
			{
				Instance = this;
			}
		}
		
		private void Start()
		{
			// Registering in Start runs after all Awake calls in the scene, when
			// RunManager.Instance has had its chance to be set.
			RunManager.Instance.AddGameOverListener(this);
		}

		public void ShowMessage(LocalizedTitle header, LocalizedText text)
		{
			var message = Instantiate(messagePopup, messagesParent);
			// Plain messages get lifeTime; button popups below are shown without one.
			message.ShowMessage(header, text, lifeTime);
		}
		
		public void ShowMessage(string header, string text)
		{
			var message = Instantiate(messagePopup, messagesParent);
			message.ShowMessage(header, text, lifeTime);
		}
		
		public void ShowWarningMessage(LocalizedTitle header, LocalizedText text)
		{
			var message = Instantiate(warningPopup, messagesParent);
			message.ShowMessage(header, text, lifeTime);
		}

		public void ShowButtonMessage(LocalizedTitle header, LocalizedText text)
		{
			var message = Instantiate(messagePopupWithButton, messagesParent);
			message.ShowMessage(header, text);
		}
		
		public void ShowButtonStarMessage(LocalizedTitle header, LocalizedText text)
		{
			var message = Instantiate(messagePopupWithButtonStar, messagesParent);
			message.ShowMessage(header, text);
		}

		private void DestroyAllMessages()
		{
			// Destroys every child of the parent, not only popups spawned here.
			foreach (Transform child in messagesParent)
			{
				Destroy(child.gameObject);
			}
		}

		public void OnGameOver()
		{
			DestroyAllMessages();
		}
		
	}
}
