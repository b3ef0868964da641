// Stand-in for spine-unity's components and atlas asset: SkeletonAnimation, SkeletonUtility, SkeletonUtilityBone, AtlasAsset.
using System.Collections.Generic;
using UnityEngine;

namespace Spine.Unity
{
    // Plays named animations on its AnimationState; due Complete events fire from Update.
    public class SkeletonAnimation : MonoBehaviour
    {
        public Spine.AnimationState state { get; private set; }

        void Awake()
        {
            state = new Spine.AnimationState();
        }

        void Update()
        {
            state.Update(Time.deltaTime);
        }
    }

    // Runs the constraints registered on the bones below it once a frame.
    public class SkeletonUtility : MonoBehaviour
    {
        readonly List<SkeletonUtilityConstraint> constraints = new List<SkeletonUtilityConstraint>();

        public void RegisterConstraint(SkeletonUtilityConstraint constraint)
        {
            constraints.Add(constraint);
        }

        public void UnregisterConstraint(SkeletonUtilityConstraint constraint)
        {
            constraints.Remove(constraint);
        }

        void Update()
        {
            foreach (SkeletonUtilityConstraint constraint in constraints.ToArray()) constraint.DoUpdate();
        }
    }

    public class SkeletonUtilityBone : MonoBehaviour
    {
    }

    // An atlas asset without atlas data: its atlas has no regions.
    public class AtlasAsset : Object
    {
        Atlas atlas;

        public Atlas GetAtlas()
        {
            if (atlas == null) atlas = new Atlas();
            return atlas;
        }
    }
}
