/*
 * Unity component whose Start and Update are empty, so it adds no behaviour.
 */
using FistVR;
using UnityEngine;

public class PistolMagSlide : MonoBehaviour
{
	private void Start()
	{
		
	}
	private void Update()
	{
		
	}
}
