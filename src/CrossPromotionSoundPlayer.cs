/*
 * Holds the cross-promotion gate's two click sounds and exposes the instance that woke last
 * through Instance(), which returns null before any Awake.
 */
using UnityEngine;

public class CrossPromotionSoundPlayer : MonoBehaviour
{
	[SerializeField]
	private AudioSource clickOn;
	[SerializeField]
	private AudioSource clickOff;

	private static CrossPromotionSoundPlayer instance;

	public static CrossPromotionSoundPlayer Instance()
	{
		return instance;
	}

	void Awake()
	{
		instance = this;
	}

	public void PlayClickOn()
	{
		clickOn.Play();
	}

	public void PlayClickOff()
	{
		clickOff.Play();
	}
}
