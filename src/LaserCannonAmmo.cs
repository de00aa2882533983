/*
 * Laser cannon shots add nothing to the base AmmoController behaviour.
 */
using UnityEngine;

public class LaserCannonAmmo : AmmoController
{
}
