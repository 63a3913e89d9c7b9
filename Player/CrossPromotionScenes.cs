using UnityEngine;

public static class CrossPromotionScenes
{
	public static void Register(string config)
	{
	}
}
