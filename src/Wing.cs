/*
 * Each physics step, pushes the ship group back toward level pitch and roll with torque
 * proportional to its tilt. Angles are read as 0 to 360. For example, with a counter torque of 500
 * and a mass of 2, the applied torque is 1000. A pitch of 90 then gives -500, and a pitch of 270
 * gives +500.
 */
using UnityEngine;

public class Wing : AirshipPart
{
	public int counterTorque = 500;

	protected override void FixedUpdate()
	{
		base.FixedUpdate();

		if (AirshipGroup)
		{
			int appliedTorque = counterTorque * AirshipGroup.mass;

			float x = AirshipGroup.transform.eulerAngles.x;

			if (x < 180 && x > -180)
				x = -appliedTorque * (Mathf.Abs(x) / 180);
			else
				x = appliedTorque * (Mathf.Abs((360 - x)) / 180);

			float z = AirshipGroup.transform.eulerAngles.z;

			if (z < 180 && z > -180)
				z = -appliedTorque * (Mathf.Abs(z) / 180);
			else
				z = appliedTorque * (Mathf.Abs((360 - z)) / 180);

			AirshipGroup.rigidbody.AddRelativeTorque(new Vector3(x, 0, z) * Time.fixedDeltaTime);

		}
	}
}
