/*
 * Plays a character's legacy Animation clips and measures how far the tracked clip moves per
 * frame. On Start it indexes every child Transform by the last '/' segment of its name and picks
 * the root bones that RootMotionBase lists. Each LateUpdate it pins those bones on the ignored
 * axes and turns the tracked clip's time into frames within the current loop cycle. It then stores
 * RootMotionBase's distance for that interval in calcAniDistnace. ChangeAnimation sets the tracked
 * clip and its start frame, ChangeAnimationLayer prepares clips on other layers, and SetFPS
 * retimes them per layer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class MBAniBase : MonoBehaviourEx {

	[HideInInspector]
	public RootMotionBase rootmotionBase;
	[HideInInspector]
	public Animation animationBase;

	/// <summary>
	/// Matching root bone without a '2' in its name; pelvisSub takes a match whose name contains
	/// '2'. When several bones match, the last one scanned wins.
	/// </summary>
	Transform pelvis;
	Transform pelvisSub;

	CharacterController	ccBase;

	string animationName = string.Empty;
	string mixedAnimationName = string.Empty;

	/// <summary>
	/// Filled together by RefreshInfo. The index counts every child Transform, skipped duplicates
	/// included, so indices can have gaps.
	/// </summary>
	Dictionary<string, Transform> dicBoneTransform = new Dictionary<string, Transform>();
	Dictionary<string, int> dicBoneIndex = new Dictionary<string, int>();
	Dictionary<int, string> dicBoneName = new Dictionary<int, string>();

	/// <summary>
	/// Clip name to the bone last used as its mixing root, so ChangeAnimationLayer skips adding the
	/// same mixing transform again.
	/// </summary>
	Dictionary<string, string> dicLastMixedTransform = new Dictionary<string, string>();

	/// <summary>
	/// Tracked clip's frame at the previous LateUpdate, or the start frame set by ChangeAnimation;
	/// it is the start of the next root motion interval.
	/// </summary>
	float prevFrame;
	/// <summary>
	/// Frames per second for layer 0 (tracked clip) and layer 1 (mixed clip); speed is fps/30, so
	/// 30 plays normally and 60 doubles it.
	/// </summary>
	float[] fps = { 30f, 30f };

    public Vector3 calcAniDistnace { get; protected set; }
	public Dictionary<string, Transform> DicBoneTransform {
		get {
			return dicBoneTransform;
		}
	}

	protected override void Awake() {
		base.Awake();

        animationBase = SundriesFunc.GetComponentInChildren<Animation>(gameObject, null, true);
        rootmotionBase = SundriesFunc.GetComponent<RootMotionBase>(gameObject);
	}

    protected override void Start()
    {
        base.Start();

        Reset();
        RefreshInfo();
    }

	void Reset() {
		pelvis = null;
		pelvisSub = null;

		dicBoneTransform.Clear();
		dicBoneIndex.Clear();
		dicBoneName.Clear();

		dicLastMixedTransform.Clear();
	}

	void RefreshInfo() {
		Reset();

		if (animationBase) {
			animationBase.cullingType = AnimationCullingType.AlwaysAnimate;
			foreach (AnimationState state in animationBase) {
				state.blendMode = AnimationBlendMode.Blend;
				state.wrapMode = WrapMode.Loop;
			}

			rootmotionBase = GetComponent<RootMotionBase>();
			Component[] joints = GetComponentsInChildren(typeof(Transform));

            int index = 0;
            foreach (Transform joint in joints)
            {
				// Names match listRootBones case-insensitively; without a RootMotionBase no root
				// bone is chosen.
				if (rootmotionBase && rootmotionBase.listRootBones.FindIndex(p => p.ToLower().Equals(joint.name.ToLower())) != -1) {
					if (joint.name.Contains("2")) {
						pelvisSub = joint;
					} else {
						pelvis = joint;
					}
				}

				// The first Transform with a given key keeps it.
				string[] boneName = joint.name.Split('/');
				if (dicBoneTransform.ContainsKey(boneName[boneName.Length - 1]) == false) {
					dicBoneTransform.Add(boneName[boneName.Length - 1], joint);
					dicBoneIndex.Add(boneName[boneName.Length - 1], index);
					dicBoneName.Add(index, boneName[boneName.Length - 1]);
				}

                index++;
			}
		}

        ccBase = gameObject.GetComponent<CharacterController>();
	}

	protected virtual void LateUpdate() {
		if (rootmotionBase && string.IsNullOrEmpty(animationName) == false) {
			Vector3 ap, baseCenter;
			if (pelvis) {
				ap = pelvis.localPosition;
				baseCenter = Vector3.zero;

				if (ccBase) {
					baseCenter = ccBase.center;
				}

				// Flagged axes are zeroed on the bone so the clip's own travel there does not
				// shift the mesh; when z is kept, the controller's center takes the bone's z.
				if ((rootmotionBase.calcAxis & RootMotionBase.IgnoreAniDistanceAxis.y) == RootMotionBase.IgnoreAniDistanceAxis.y) {
					ap.y = 0f;
				}

				if ((rootmotionBase.calcAxis & RootMotionBase.IgnoreAniDistanceAxis.z) == RootMotionBase.IgnoreAniDistanceAxis.z) {
					ap.z = 0f;
				} else {
					baseCenter.z = ap.z;
				}

				pelvis.localPosition = ap;

				if (ccBase && ap != baseCenter) {
					ccBase.center = baseCenter;
				}
			}

			if (pelvisSub) {
				ap = pelvisSub.localPosition;
				baseCenter = Vector3.zero;

				if (ccBase) {
					baseCenter = ccBase.center;
				}

				if ((rootmotionBase.calcAxis & RootMotionBase.IgnoreAniDistanceAxis.y) == RootMotionBase.IgnoreAniDistanceAxis.y) {
					ap.y = 0f;
				}

				if ((rootmotionBase.calcAxis & RootMotionBase.IgnoreAniDistanceAxis.z) == RootMotionBase.IgnoreAniDistanceAxis.z) {
					ap.z = 0f;
				} else {
					baseCenter.z = ap.z;
				}

				pelvisSub.localPosition = ap;

				if (ccBase && ap != baseCenter) {
					ccBase.center = baseCenter;
				}
			}

			// Clip length in whole frames, e.g. 2.5 s at 30 fps gives 75. With length 60, prev 118
			// and current 121, loopStart is 120, giving -2 and 1; the clamp lifts -2 to 0, so
			// across a wrap only frames from the cycle start count.
			float length = (int)(animationBase[animationName].length * rootmotionBase.fps);
			float prev = prevFrame;
			float current = animationBase[animationName].time * rootmotionBase.fps;
			prevFrame = current;

			if (animationBase[animationName].wrapMode == WrapMode.Loop && length > 0f) {
				float loopStart = Mathf.Floor(current / length) * length;
				prev -= loopStart;
				current -= loopStart;
			}

			prev = Mathf.Clamp(prev, 0f, length - 0.0001f);
			current = Mathf.Clamp(current, 0f, length - 0.0001f);

            calcAniDistnace = rootmotionBase.GetAniDistance(animationName, prev, current);
		}
	}

	/// <summary>
	/// fBlendFrame counts 30 fps frames, e.g. 6 gives a 0.2 s crossfade; bRefreshName false plays
	/// the clip without making LateUpdate track it.
	/// </summary>
	public void ChangeAnimation(string szAniName, float fFrame = 0f, float fBlendFrame = 0f, bool bRefreshName = true) {
		if (!animationBase) {
			return;
		}

		if (animationBase.GetClip(szAniName) == null) {
			if (szAniName != "None") {
				Debug.LogWarning("Can't find Animation. [" + szAniName + "]");
			}
			return;
		}

		if (bRefreshName) {
			animationName = szAniName;
		}

		int layerIndex = animationBase[szAniName].layer;
		// This reduces to fFrame / fps seconds, e.g. frame 15 at 30 fps starts at 0.5 s; the
		// clip's layer must be 0 or 1 to index fps.
		animationBase[szAniName].time = (animationBase[szAniName].length / (animationBase[szAniName].length * fps[layerIndex])) * fFrame;
		animationBase[szAniName].speed = (1f / 30f) * fps[layerIndex];

		prevFrame = fFrame;

		// Play stops the other clips on the layer at once instead of blending.
		if (szAniName.Contains("lose")) {
			animationBase.Play(szAniName);
		} else {
			animationBase.CrossFade(szAniName, (1f / 30f) * fBlendFrame);
		}
	}

	public void ChangeAnimationLayer(string szAniName, int nLayerIndex, string szMixBoneName = "", bool bLoop = false) {
		if (!animationBase) {
			return;
		}

		if (animationBase.GetClip(szAniName) == null) {
			if (szAniName != "None") {
				Debug.LogWarning(string.Format("Can't find Animation. [{0}]", szAniName));
			}
			return;
		}

		animationBase[szAniName].layer = nLayerIndex;
		// Without looping, layer 0 holds its last pose while other layers play once.
		animationBase[szAniName].wrapMode = bLoop ? WrapMode.Loop : (nLayerIndex != 0 ? WrapMode.Once : WrapMode.ClampForever);

		mixedAnimationName = szAniName;

		if (!string.IsNullOrEmpty(szMixBoneName)) {
			bool bMixChildren = true;

			if (!dicLastMixedTransform.ContainsKey(szAniName)) {
				dicLastMixedTransform.Add(szAniName, szMixBoneName);
			} else {
				if (dicLastMixedTransform[szAniName] == szMixBoneName) {
					bMixChildren = false;
				} else {
					dicLastMixedTransform[szAniName] = szMixBoneName;
				}
			}

			if (bMixChildren) {
				// szMixBoneName must be a key of dicBoneTransform, or the lookup throws
				// KeyNotFoundException.
				animationBase[szAniName].AddMixingTransform(dicBoneTransform[szMixBoneName]);
			}
		}
	}

	public void StopAnimation(string szAniName) {
		animationBase.Stop(szAniName);
	}

	public void SetAniFrame(string szAniName, float fFrame) {
		// A missing clip makes the indexer return null; the exception is swallowed and nothing
		// changes.
		try {
			animationBase[szAniName].time = fFrame;
		} catch {
		}
	}

	public float GetAniLength(string szAniName) {
		try {
			return animationBase[szAniName].length;
		} catch {
		}

		return 0f;
	}

	public float GetCurrentFrame() {
		return animationBase[animationName].time;
	}

	public string GetAnimationName() {
		return animationName;
	}

	/// <summary>
	/// The new rate applies at once to the tracked clip (layer 0) or the last clip given to
	/// ChangeAnimationLayer (layer 1).
	/// </summary>
	public void SetFPS(float fValue, int nLayerIndex = 0) {
		if (nLayerIndex < 0 || nLayerIndex > 1) {
			return;
		}

		try {
			fps[nLayerIndex] = fValue;

			switch (nLayerIndex) {
				case 0:
					if (!string.IsNullOrEmpty(animationName)) {
						animationBase[animationName].speed = (1f / 30f) * fps[nLayerIndex];
					}
					break;
				case 1:
					if (!string.IsNullOrEmpty(mixedAnimationName)) {
						animationBase[mixedAnimationName].speed = (1f / 30f) * fps[nLayerIndex];
					}
					break;
			}
		} catch {
		}
	}

	/// <summary>
	/// Returns -1 for an unknown name.
	/// </summary>
	public int GetBoneIndex(string szBoneName) {
		try {
			return dicBoneIndex[szBoneName];
		} catch {
		}

		return -1;
	}

	/// <summary>
	/// Returns an empty string for an unknown index, including gaps left by duplicate names.
	/// </summary>
	public string GetBoneName(int nIndex) {
		try {
			return dicBoneName[nIndex];
		} catch {
		}

		return string.Empty;
	}
}
