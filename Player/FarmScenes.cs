using UnityEngine;

public static class FarmScenes
{
	public static void Register()
	{
	}
}
