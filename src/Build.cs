/*
 * Static holder for the bundle name, version and build code, filled by BuildBehaviour and readable
 * from anywhere.
 */
using UnityEngine;

public abstract class Build
{

    protected Build()
    {
    }

    public static string BundleName
    {
        get;
        internal set;
    }

    public static string Version
    {
        get;
        internal set;
    }

    public static int Code
    {
        get;
        internal set;
    }

}
