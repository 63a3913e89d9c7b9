using UnityEngine;

public class Utils : MonoBehaviour {

    static bool REMOTETESTING = false;

    static UtilTouch mtouch = new UtilTouch();
    public class UtilTouch
    {
        public Touch myTouch = new Touch();
        public int fingerId;

        public UtilTouch()
        {
        }

        public bool GetUp()
        {
            bool bFoundTouch = false;
            if (!REMOTETESTING && Application.isEditor)
            {
#if UNITY_EDITOR || UNITY_WEBPLAYER

                return Input.GetMouseButtonUp(0);
#endif

            }

            foreach( Touch touch in Input.touches)
            {
                if (touch.fingerId == fingerId)
                {
                    myTouch = touch;
                    bFoundTouch = true;
                    break;
                }
            }

            if (!bFoundTouch)
            {
                return true;
            }

            return (myTouch.phase == TouchPhase.Ended);
        }
        public Vector2 GetPoint()
        {
            if (!REMOTETESTING && Application.isEditor)
            {
#if UNITY_EDITOR || UNITY_WEBPLAYER
                return Input.mousePosition;
#endif
            }

            foreach (Touch touch in Input.touches)
            {
                if (touch.fingerId == fingerId)
                {
                    myTouch = touch;
                    break;
                }
            }

            return myTouch.position;
        }
    }

    void Start () {
	
	}
	void Update () 
	{
	
	}
	public static int GetNumInputPoints()
	{
        if (!REMOTETESTING && Application.isEditor)
        {
#if UNITY_EDITOR || UNITY_WEBPLAYER
		    if (Input.GetMouseButtonDown(0))
			    return 1;
		    return 0;
#endif
        }
		
		return Input.touches.Length;
	}
	public static Vector2 GetInputPoint(int id)
	{
        if (!REMOTETESTING && Application.isEditor)
        {
#if UNITY_EDITOR || UNITY_WEBPLAYER
            return Input.mousePosition;
#endif
        }

        return Input.touches[id].position;
	} 
	public static bool GetInputPointDown(int id)
	{
        if (!REMOTETESTING && Application.isEditor)
        {
#if UNITY_EDITOR || UNITY_WEBPLAYER
            return Input.GetMouseButtonDown(0);
#endif
        }

        return Input.touches[id].phase == TouchPhase.Began;
	} 

    public static UtilTouch GetTouch(int id) {

        if (!REMOTETESTING && Application.isEditor) {
#if UNITY_EDITOR || UNITY_WEBPLAYER
            return mtouch;
#endif
        }
        return new UtilTouch() { myTouch = Input.touches[id],fingerId = Input.touches[id].fingerId};
    }

    public static bool GetInputPointUp(int id)
	{
        if (!REMOTETESTING && Application.isEditor)
        {
#if UNITY_EDITOR || UNITY_WEBPLAYER
            return Input.GetMouseButtonUp(0);
#endif

        }

		if (Input.touches.Length == 0)
			return true;
		
		return Input.touches[id].phase == TouchPhase.Ended;
	}
}
