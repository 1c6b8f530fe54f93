/*
 * Water marker; IsWaterfallargh makes entry fatal in any form.
 */
using UnityEngine;

public class WaterLogic : MonoBehaviour {

    public bool IsWaterfallargh;
}
