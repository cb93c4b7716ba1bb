using UnityEngine;

/// <summary>
/// A point for the gunner or ship-scan game to scan. The player's laser reaching it
/// (ShipProjectiles sends HitByLaser to what its ray hits) starts its scan on the level logic,
/// which calls back ScanningComplete when the scan time runs out or CancelScan when the ship is
/// hit. Its ScanningPointManager counts it once it is scanned.
/// </summary>
public class ScanningPoint : MonoBehaviour
{
	public float ScanTime = 3.0f;

	public bool IsScanning { get; private set; }
	public bool IsScanned { get; private set; }

	public void ScanningComplete()
	{
		IsScanning = false;
		IsScanned = true;
	}

	/// <summary>
	/// A cancelled point can be scanned again by hitting it again.
	/// </summary>
	public void CancelScan()
	{
		IsScanning = false;
	}

	/// <summary>
	/// Hits on a scanned point, or while any point is being scanned, are ignored, since the level
	/// logic scans one point at a time. GunnerLogic takes precedence; ShipScan is told only when
	/// there is no GunnerLogic.
	/// </summary>
	void HitByLaser()
	{
		if (IsScanned)
		{
			return;
		}

		foreach (ScanningPoint point in FindObjectsOfType<ScanningPoint>())
		{
			if (point.IsScanning)
			{
				return;
			}
		}

		if (GunnerLogic.instance)
		{
			IsScanning = true;
			GunnerLogic.instance.StartScanning(ScanTime, this);
		}
		else if (ShipScan.instance)
		{
			IsScanning = true;
			ShipScan.instance.StartScanning(ScanTime, this);
		}
	}
}
