/*
 * On start, asks the Android user for external storage write permission and then read permission,
 * each only when not already granted.
 */
using UnityEngine;
using UnityEngine.Android;

public class PermissionManager : MonoBehaviour
{
	void Start()
	{
		if (!Permission.HasUserAuthorizedPermission("android.permission.WRITE_EXTERNAL_STORAGE"))
		{
			Permission.RequestUserPermission("android.permission.WRITE_EXTERNAL_STORAGE");
		}

		if (!Permission.HasUserAuthorizedPermission("android.permission.READ_EXTERNAL_STORAGE"))
		{
			Permission.RequestUserPermission("android.permission.READ_EXTERNAL_STORAGE");
		}
	}
}
