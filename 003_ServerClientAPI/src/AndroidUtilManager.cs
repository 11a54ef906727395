/*
 * Keeps one persistent Unity object that bridges to Android Java code for push registration and a
 * device info query. Start creates the Java helper, then asks the Java registrar for a stored
 * registration ID and either records it or starts background registration. OnRegister stores an ID
 * passed in later and sets the same static flag. The getters read that shared static state.
 */
using UnityEngine;

public class AndroidUtilManager : SingletonMonoBehaviour<AndroidUtilManager>
{
	public static bool bRegist=false;
	public static string regID = string.Empty;

    private AndroidJavaObject unityUtil;
    
    void Awake()
	{
        // Any duplicate destroys its own GameObject, so only Instance survives scene loads.
        if( this != Instance )
			{
				Destroy( this.gameObject );
				return;
			}
			
			DontDestroyOnLoad( this.gameObject );
	}
	void Start () 
	{		
				        unityUtil = new AndroidJavaObject("com.meldalia.unityutil.UnityUtil");
        // 프로그램 시작하자마자 Call this

        using (var player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                using (var currentActivity = player.GetStatic<AndroidJavaObject>("currentActivity"))
                using (var context = currentActivity.Call<AndroidJavaObject>("getApplicationContext"))
                using (var gcmCls = new AndroidJavaClass("com.meldalia.unityutil.GcmRegistrar"))
                {
					
					gcmCls.CallStatic("Init", name);
					gcmCls.CallStatic("clearCache", context);
                    var regId = gcmCls.CallStatic<string>("getRegistrationId", context);

                    // A null or empty ID counts as unregistered, so bRegist stays false until
                    // OnRegister runs.
                    if (!string.IsNullOrEmpty(regId))
                    {
                        // already registered
                        regID = regId;
						bRegist = true;
                    }
                    else
                    {
                        // register
                        gcmCls.CallStatic("registerInBackground", context);
                    }
                }
	}
	
	private void Update ()
	{	
	}
	
    public void OnRegister(string registerId)
    {
        regID = registerId;
        bRegist = true;
    }

    public string getReisterID()
    {
        // Returns empty until registration is flagged, even if regID already holds text.
        return bRegist?regID:string.Empty;
    }
    
    public bool isReisterID()
    {
        return bRegist;
    }

    public long InfoAvailable()
    {
        // Called before Start creates unityUtil, this returns 0 instead of calling into Java.
        if(null==unityUtil)
            return 0;
        
        long available = unityUtil.Call<long>("InfoAvailable");
        return available;
    }
}
