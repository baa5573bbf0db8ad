/*
 * Toggles a power source on interaction and pushes its effective state to its directly connected
 * parts. A source counts as powered only when both its own switch and its parent's feed are on.
 * ConnectedParts must be set before SetPower runs.
 */
using System.Collections.Generic;

public class PowerSource : IInteractable, IElectrical
{
	public List<IElectrical> ConnectedParts { get; set; }

	public PowerSource parentPowerSource;
	public bool PoweredSelf { get; set; }
	public bool PoweredParent { get; set; }

	public void Interact(PlayerInteract playerInteract)
	{
		SetPower(!PoweredSelf);
	}

	public void SetPower(bool powered)
	{
		PoweredSelf = powered;
		// The parameter is reused to hold the combined state, so a parent that is off keeps every
		// child unpowered even when this switch is on.
		powered = Powered();
		//Set & update connected parts power
		for (int i = 0; i < ConnectedParts.Count; i++)
		{
			ConnectedParts[i].PoweredParent = powered;
		}
	}

	public bool Powered()
	{
		return PoweredSelf && PoweredParent;
	}
}
