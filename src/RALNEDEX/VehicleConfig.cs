/*
 * Extends the vehicle view config with transforms for the left mirror, right mirror and rear
 * views.
 */
using UnityEngine;
using EVP;

namespace RALNEDEX
{
    public class VehicleConfig : VehicleViewConfig
    {
        public Transform leftMirrorView;
        public Transform rightMirrorView;
        public Transform backView;
    }
}
