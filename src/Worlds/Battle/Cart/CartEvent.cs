/*
 * Declares a void callback type that receives the GuardPoint an event concerns.
 */
using UnityEngine;

namespace Worlds.Battle.Cart
{
	public delegate void CartEvent(GuardPoint cartPoint) ;
}
