/*
 * Defines the animation modes a lightning bolt setting can take.
 */
using UnityEngine;

namespace DigitalRuby.LightningBolt
{
	public enum LightningBoltAnimationMode
	{
		None,
		Random,
		Loop,
		PingPong
	}
}
