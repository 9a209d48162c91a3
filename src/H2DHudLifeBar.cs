/*
 * Shows a health value across a row of UI images, each worth imageHP points, picking a full, half
 * or empty sprite for each one. An image that loses health first shows a flash sprite.
 * RemoveFlash, scheduled flashTime seconds later, turns flash sprites into their settled half or
 * empty sprite. The two-argument overload also hides every image past max.
 */
using UnityEngine;
using UnityEngine.UI; 
using System.Collections.Generic;

public class H2DHudLifeBar : MonoBehaviour {

	public List<Image> canvasImages = new List<Image>();

	public Sprite fullHealth; 
	public Sprite halfHealth; 
	public Sprite emptyHealth; 
	
	public Sprite flashFullHealth; 
	public Sprite flashHalfHealth; 

	public int imageHP = 2;
	public float flashTime = 0.5f;

	public void SetHealthBar ( int value ) {

		for(int i = 0; i < canvasImages.Count; i++){
			// With imageHP 2 and value 3: image 0 (fullValue 2) is full; image 1 (fullValue 4) is
			// not below 3, so it becomes half, or flash-full if it was full; image 2 (fullValue 6)
			// is below 5, so it becomes empty, or flash-half if it was half.
			int fullValue = (i + 1)*imageHP;

			if(value >= fullValue)
				canvasImages[i].sprite = fullHealth;
			else if(value < fullValue - imageHP/2){
				// Only an image that was showing half gets the flash; one dropping straight from
				// full to empty skips it.
				if(canvasImages[i].sprite == halfHealth)
					canvasImages[i].sprite = flashHalfHealth;
				else
					canvasImages[i].sprite = emptyHealth;
				}
			else if(canvasImages[i].sprite == fullHealth)
				canvasImages[i].sprite = flashFullHealth;
			else
				canvasImages[i].sprite = halfHealth;
		}

		// A negative value schedules no RemoveFlash, so any flash sprites stay until a later call
		// clears them.
		if(value >= 0)Invoke("RemoveFlash", flashTime);
	}

	public void SetHealthBar ( int value, int max ) {
		
		for(int i = 0; i < canvasImages.Count; i++){
			
			// max counts images, not health points.
			if(i >= max)
				canvasImages[i].enabled = false;
			else {
				canvasImages[i].enabled = true;
				
				int fullValue = (i + 1)*imageHP;

				if(value >= fullValue)
					canvasImages[i].sprite = fullHealth;
				else if(value < fullValue - imageHP/2){
					if(canvasImages[i].sprite == halfHealth)
						canvasImages[i].sprite = flashHalfHealth;
					else
						canvasImages[i].sprite = emptyHealth;
					}
				else if(canvasImages[i].sprite == fullHealth)
					canvasImages[i].sprite = flashFullHealth;
				else
					canvasImages[i].sprite = halfHealth;
			}
		}
		
		if(value >= 0)Invoke("RemoveFlash", flashTime);
	}

	public void RemoveFlash ()
	{
		for(int i = 0; i < canvasImages.Count; i++){
			if(canvasImages[i].sprite == flashFullHealth)
				canvasImages[i].sprite = halfHealth;
			else if(canvasImages[i].sprite == flashHalfHealth)
				canvasImages[i].sprite = emptyHealth;
		}
	}
}
