/*
 * Plays the beast roar and shakes the camera with strength 1.
 */
using UnityEngine;

public class BeastAnimationEvents : MonoBehaviour {

	public void PlayRoar(){
		AudioController.instance.PlaySound("BeastRoar");
		FindObjectOfType<CameraController>().CameraShake(1);
	}

}
