/*
 * Plays Spine animations on a single track of the SkeletonAnimation found on the given GameObject,
 * clearing that track before each new animation and optionally trimming its start and end.
 * PlayByFrame converts frames to seconds at a fixed 30 per second and forwards to PlayByTime,
 * which Play also calls with no trimming.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using Spine;
using ValmeVia.Framework;

public class SingleTrackSpineHelper
{
		public GameObject gameObject;
		public Transform transform;

		/// <summary>
		/// Defaults to track 0; change it only between plays so Stop clears the same track the last
		/// animation used.
		/// </summary>
		public int currentTrack;

		SkeletonAnimation _skeletonAnimation;


		TrackEntry _trackEntry;

        public SingleTrackSpineHelper(GameObject gameObject)
        {
            this.gameObject = gameObject;
            this.transform = this.gameObject.transform;

            // The GameObject must carry a SkeletonAnimation, since Stop and PlayByTime use this
            // reference without a null check.
            _skeletonAnimation = this.gameObject.GetComponent<SkeletonAnimation>();
        }


		public void Stop()
		{
			_skeletonAnimation.state.ClearTrack(currentTrack);
		}

		/// <summary>
		/// 播放
		/// </summary>
		/// <param name="fromTime">开始时间，-1代表从头开始播</param>
		/// <param name="toTime">结束时间，-1代表播到结尾</param>
		public TrackEntry PlayByTime(string animationName, bool loop = false, float fromTime = -1f, float toTime = -1f)
		{
			// Clearing first makes the new animation replace the old entry on this track instead
			// of following after it.
			Stop();

			_trackEntry = _skeletonAnimation.state.SetAnimation(currentTrack, animationName, loop);

			// Negative values leave Spine's default; 0 is a valid explicit start.
			if (fromTime >= 0)
			{
				_trackEntry.TrackTime = fromTime;
			}
			if (toTime >= 0)
			{
				_trackEntry.TrackEnd = toTime;
			}
			return _trackEntry;
		}

		/// <summary>
		/// 播放
		/// </summary>
		/// <param name="fromFrame">开始帧，-1代表从头开始播</param>
		/// <param name="toFrame">结束帧，-1代表播到结尾</param>
		public TrackEntry PlayByFrame(string animationName, bool loop = false, int fromFrame = -1, int toFrame = -1)
		{
			float fromTime;
			if (fromFrame >= 0)
			{
				// Example: frame 45 becomes 1.5 seconds; a negative frame maps to -1, meaning no
				// trim.
				fromTime = (float)fromFrame / 30;
			}
			else
			{
				fromTime = -1;
			}

			float toTime;
			if (toFrame >= 0)
			{
				toTime = (float)toFrame / 30;
			}
			else
			{
				toTime = -1;
			}

			return PlayByTime(animationName, loop, fromTime, toTime);
		}

		/// <summary>
		/// 播放
		/// </summary>
		/// <returns>The play.</returns>
		/// <param name="animationName">Animation name.</param>
		/// <param name="loop">If set to <c>true</c> loop.</param>
		public TrackEntry Play(string animationName, bool loop = false)
		{
			return PlayByTime(animationName, loop);
		}

}
