/*
 * Copies Time.time into the global shader float unityTime on every LateUpdate.
 */
using UnityEngine;

public class TCP2_ShaderUpdateUnityTime : MonoBehaviour
{
	void LateUpdate ()
	{
		Shader.SetGlobalFloat("unityTime", Time.time);
	}
}
