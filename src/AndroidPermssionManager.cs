/*
 * Exposes permission calls that take no action here: CheckPermission runs no callback,
 * RequestPermission returns at once, and IsShouldShowRequestPermissions always returns false.
 */
using UnityEngine;
using System;
using VoxelBusters.NativePlugins;

public class AndroidPermssionManager : MonoBehaviour
{
	Action cbOnPermmissionsSetComplete;

	void Start()
	{

	}

	public void CheckPermission(Action onPermissionSetComplete, Action<Action> previousCheckPermission)
	{
	}

	public void RequestPermission()
	{
		return;

	}

	public bool IsShouldShowRequestPermissions()
	{
		return false;
	}
}
