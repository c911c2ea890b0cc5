/*
 * Forwards Unity's pause, resume and quit callbacks to Umeng Analytics. The object survives scene
 * loads.
 */
using UnityEngine;
using Umeng;

//只是一个示例，Android里面加上在UnityPlayerActivity的onPause，onResume等函数调用
public class UmengAndroidLifeCycleCallBack : MonoBehaviour {
	void Awake(){
		// Kept across scene changes so the callbacks keep firing after the starting scene unloads.
		Object.DontDestroyOnLoad(transform.gameObject);
	}
	
	void OnApplicationPause(bool isPause){
		if(isPause){
			Analytics.onPause();
		}else{
			Analytics.onResume();
		}
	}
	
	void OnApplicationQuit(){
		Analytics.onKillProcess();
	}
}
