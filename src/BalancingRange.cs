/*
 * A named float range whose upper bound max may be null.
 */
using System;

[Serializable]
public class BalancingRange
{
    public float min;
    public Nullable<float> max;
    public string key;
}
