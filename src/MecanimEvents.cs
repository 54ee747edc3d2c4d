/*
 * Private handlers that hide or destroy this GameObject, shake the camera, play sounds, or add and
 * remove the object from the shared ally and enemy lists, each taking at most one float or string
 * argument.
 */
using UnityEngine;
using System.Collections.Generic;

public class MecanimEvents : MonoBehaviour {
	private void TurnOff() {
		gameObject.SetActive(false);
	}
	private void DestroySelf() {
		Destroy(gameObject);
	}
	private void ShakeCamera(float shakeIntensity) {
		CameraController.ShakeCamera(shakeIntensity, false);
	}
	private void PlayAudio(string audioID) {
		SoundManager.PlayAudio(audioID);
	}
	private void PlayAudioWithDistance(string audioID) {
		// Unlike PlayAudio, this passes the object's own transform along with the ID, and null for
		// the middle argument.
		SoundManager.PlayAudioWithDistance(audioID, null, transform);
	}
	private void AddToAlliesList() {
		GameController.allies.Add(gameObject);
	}
	private void AddToEnemiesList() {
		Enemy.AddEnemy(gameObject);
	}
	private void RemoveFromAlliesList() {
		GameController.allies.Remove(gameObject);
	}
	private void RemoveFromEnemiesList() {
		GameController.enemies.Remove(gameObject);
	}
}
