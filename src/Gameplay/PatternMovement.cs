using System;
using UnityEngine;

namespace Gameplay
{
	/// <summary>
	/// This class implements a easy-to-use movement component for applying tweens and splines to gameobjects.
	/// This class works mainly by calling the Play() or Stop() method to alter the state of the tween at runtime.
	/// In order for the movement to be correctly sequenced, AT LEAST you will need to specify an initial time and a loops amount.
	/// </summary>
	public class PatternMovement : MonoBehaviour
	{
		[SerializeField] private TYPE m_type;
		[SerializeField]
		private Vector3 m_initial;
		[SerializeField]
		private Vector3 m_end = Vector3.one;
		[SerializeField] private bool m_pingpong;
		[SerializeField] private bool m_reversed;
		[SerializeField]
		private float m_duration;
		[SerializeField]
		private int m_loops;
		[SerializeField]
		private AnimationCurve m_curve;
		[SerializeField]
		private float m_initialTime;

		//Using a TimeOffset is also recommended if you plan to have various Patterns with the same
		//duration to not overlap, creating a sort of wave-like animation.
		[SerializeField]
		private float m_timeOffset;

		//If enabled, the animation will play at the Start of the GameObject instead of being activated
		//through code.
		[SerializeField] private bool m_playAtStart;

		//Spline-only stuff.
		[SerializeField] private Vector3[] points;
		[SerializeField] private BezierControlPointMode[] modes;
		[SerializeField] private DirectionVector rotationDirectionVector;
		[SerializeField] private bool loop;
		[SerializeField] private bool orientateToSplineDirection;

		/// <summary>
		/// Runtime state. m_timer runs from m_initialTime up to m_initialTime + m_duration.
		/// m_internalReversed is the direction actually played, and pingpong and PlayBackwards flip
		/// it without touching m_reversed.
		/// </summary>
		private float m_timer;
		private bool m_active;
		private bool m_internalReversed;
		private int m_currentLoops;
		private Action<float> m_callback;
		private float m_speedMultiplier;

		//Read-only properties for external classes.
		public int Loops => m_loops;

		public TYPE PatternType => m_type;

		public bool PlayAtStart => m_playAtStart;

		public float Duration => m_duration;

		public Vector3 Initial => m_initial;

		public Vector3 End => m_end;

		private void Awake()
		{
			//Little behavior issue fix: if the object has a Pattern attached to it (spawning effects for enemies and pickups)
			//don't let this pattern start or loop.
			Pattern pattern = GetComponent<Pattern>();
			if (pattern != null)
			{
				m_playAtStart = false;
				m_loops = 0;
				m_timeOffset = 0;
				m_pingpong = false;
			}
		}

		public Vector3 GetStart()
		{
			return m_initial;
		}

		public Vector3 GetEnd()
		{
			return m_end;
		}

		public void SetLoops(int loops)
		{
			m_loops = loops;
		}

		public void Start()
		{
			if (PlayAtStart)
			{
				Play(null, m_timeOffset);
			}
		}

		public TYPE GetPatternType()
		{
			return m_type;
		}

		/// <summary>
		/// Plays the animation in reverse, regardless of the m_reversed value defined in the inspector.
		/// </summary>
		/// <param name="callback">Actions to execute when the animation ends.</param>
		/// <param name="timeOffset">Time to wait before the animation start.</param>
		public void PlayBackwards(Action<float> callback, float timeOffset = 0, float speedMultiplier = 1)
		{
			Play(callback, timeOffset, speedMultiplier);
			// Must come after Play, because Play resets m_internalReversed to the inspector value.
			m_internalReversed = !m_reversed;
		}

		public void Stop(bool reset = true)
		{
			m_timer = m_initialTime;
			m_internalReversed = m_reversed;
			m_active = false;
			m_currentLoops = m_loops;

			// With reset false the object stays where it stopped; otherwise it snaps to the start
			// value of its type.
			if (reset)
			{
				switch (m_type)
				{
					case TYPE.POSITION:
						transform.localPosition = m_initial;
						break;

					case TYPE.ROTATION:
						transform.localRotation = Quaternion.Euler(m_initial);
						break;

					case TYPE.SCALE:
						transform.localScale = m_initial;
						break;

					case TYPE.SPLINE:
						// A spline snaps to its first control point and drops any orientation
						// taken from the spline.
						transform.localPosition = GetPoint(0);
						transform.localRotation = Quaternion.identity;
						break;
				}
			}
		}

		/// <summary>
		/// Plays the animation.
		/// </summary>
		/// <param name="callback">Action to execute when the animation completes.</param>
		/// <param name="timeOffset">Time to wait before the animation start.</param>
		public void Play(Action<float> callback, float timeOffset = 0, float speedMultiplier = 1)
		{
			m_timer = m_initialTime;
			// The offset is added to the starting timer, so patterns with equal durations but
			// different offsets run out of phase.
			m_timer += timeOffset;
			m_internalReversed = m_reversed;
			m_active = true;
			m_callback = callback;
			// Each Play restarts the loop count from the inspector value.
			m_currentLoops = m_loops;
			m_speedMultiplier = speedMultiplier;
		}

		//Update is called once per frame
		private void Update()
		{
			if (m_active)
			{
				if (m_timer < m_duration + m_initialTime)
				{
					m_timer += Time.deltaTime * m_speedMultiplier;

					float clampedTimer = m_timer;
					// A positive initial time starts each run that far in and wraps past the end,
					// so loops stay seamless. A pingpong turns back at the end instead.
					if (clampedTimer > m_duration)
					{
						if (m_initialTime > 0)
						{
							clampedTimer = m_pingpong ? 2 * m_duration - clampedTimer : clampedTimer - m_duration;
						}
					}

					//Apply the tween animation only if the tween is different of TYPE.DELAY.
					if (m_type != TYPE.DELAY)
					{
						float t = clampedTimer / m_duration;
						// Caps the last frame's overshoot so the final value lands exactly on the
						// end.
						t = Mathf.Min(t, 1);

						Vector3 target = Vector3.zero;

						switch (m_type)
						{
							case TYPE.POSITION:
								target = GetValue(t);
								transform.localPosition = target;
								break;

							case TYPE.ROTATION:
								target = GetValue(t);
								transform.localRotation = Quaternion.Euler(target);
								break;

							case TYPE.SCALE:
								target = GetValue(t);
								transform.localScale = target;
								break;

							//Spline drawing
							case TYPE.SPLINE:
								//Evaluate the curve value reversed if necessary.
								float traveledDistance = m_curve.Evaluate(m_internalReversed ? 1.0f - t : t);
								transform.localPosition = GetPoint(traveledDistance);

								//Rotate the object accordingly.
								if (orientateToSplineDirection)
								{
									SplineRotation(traveledDistance);
								}
								break;
						}
					}
				}

				//When loop is finished, it never completes. Actually, it starts over (if not 0 nor negative).
				if (m_timer >= m_duration + m_initialTime)
				{
					float residual = m_timer - (m_duration + m_initialTime);

					// Loops counts extra runs: 0 plays once and 2 plays three times. A negative
					// count only moves further from zero, so it repeats without end.
					if (m_currentLoops > 0 || m_currentLoops < 0)
					{
						m_currentLoops--;
						m_timer = m_initialTime + residual;

						//If the animation is pingpong, flip the values when it ends.
						if (m_pingpong)
						{
							m_internalReversed = !m_internalReversed;
						}
					}
					else
					{
						m_active = false;

						if (m_callback != null)
						{
							// The callback gets the overshoot, so a follow-up animation can start
							// already that far in.
							m_callback(residual);
						}
					}
				}
			}
		}

		private void SplineRotation(float distanceAlongSpline)
		{
			Vector3 upVector = Vector3.zero;
			switch (RotationDirectionVector)
			{
				case DirectionVector.UP:
					upVector = transform.up;
					break;
				case DirectionVector.DOWN:
					upVector = -transform.up;
					break;
				case DirectionVector.LEFT:
					upVector = -transform.right;
					break;
				case DirectionVector.RIGHT:
					upVector = transform.right;
					break;
				case DirectionVector.FORWARD:
					upVector = transform.forward;
					break;
				case DirectionVector.BACKWARD:
					upVector = -transform.forward;
					break;
			}

			// The up hint comes from the object's own current axes, so it follows whatever
			// rotation the object already has.
			transform.LookAt(transform.position + GetDirection(distanceAlongSpline), upVector);
		}

		private Vector3 GetValue(float ratio)
		{
			Vector3 convertedVector;
			if (m_internalReversed)
			{
				// Reversing swaps the endpoints but still evaluates the curve at the forward
				// ratio. The spline case instead evaluates the curve at 1 - t.
				convertedVector = Vector3.Lerp(m_end, m_initial, m_curve.Evaluate(ratio));
			}
			else
			{
				convertedVector = Vector3.Lerp(m_initial, m_end, m_curve.Evaluate(ratio));
			}

			return convertedVector;
		}

		//Apply values saved in the editor.
		public void GrabRotationEnd()
		{
			// eulerAngles come back in the range 0 to 360. A rotation set as -90 is stored as 270,
			// and the Lerp then runs through 270 degrees rather than 90.
			m_end = transform.localRotation.eulerAngles;
		}

		public void GrabRotationInitial()
		{
			m_initial = transform.localRotation.eulerAngles;
		}

		public void GrabScaleEnd()
		{
			m_end = transform.localScale;
		}

		public void GrabScaleInitial()
		{
			m_initial = transform.localScale;
		}

		public void SetPositionEnd(Vector3 pos)
		{
			m_end = pos;
		}

		public void SetPositionInitial(Vector3 pos)
		{
			m_initial = pos;
		}

		//Make the object go up/down, left/right without fully changing its initial and end position.
		public void ApplyOffset(Vector3 offset)
		{
			m_initial += offset;
			m_end += offset;
		}

		//Spline-only code.
		public DirectionVector RotationDirectionVector
		{
			get => rotationDirectionVector;
			set => rotationDirectionVector = value;
		}

		public bool Orientate
		{
			get => orientateToSplineDirection;
			set => orientateToSplineDirection = value;
		}

		public bool Loop
		{
			get => loop;
			set
			{
				// Enabling loop copies the first mode onto the last and re-sets point 0, which
				// with loop on moves the last point onto the first. Both arrays must already hold
				// data.
				loop = value;
				if (value)
				{
					modes[modes.Length - 1] = modes[0];
					SetControlPoint(0, points[0]);
				}
			}
		}

		/// <summary>
		/// Layout: 3n + 1 points for n curves. Indices divisible by 3 are anchors, and the two
		/// points between each pair of anchors are tangent handles. modes holds one entry per
		/// anchor, n + 1 in all.
		/// </summary>
		public int ControlPointCount => points.Length;

		public Vector3 GetControlPoint(int index)
		{
			return points[index];
		}

		public void SetControlPoint(int index, Vector3 point)
		{
			//Moves the point and the anchor, and the tangents too.
			//Logic is kinda shit so it only works when moving a start/end point, instead of moving all three points when selecting any (except Mirrored mode).
			if (index % 3 == 0)
			{
				Vector3 delta = point - points[index];
				if (loop)
				{
					// In a loop the first and last anchors are one point, so both of its handles
					// move and the two ends stay equal.
					if (index == 0) {
						points[1] += delta;
						points[points.Length - 2] += delta;
						points[points.Length - 1] = point;
					}
					else if (index == points.Length - 1) {
						points[0] = point;
						points[1] += delta;
						points[index - 1] += delta;
					}
					else {
						points[index - 1] += delta;
						points[index + 1] += delta;
					}
				}
				else
				{
					if (index > 0)
					{
						points[index - 1] += delta;
					}
					if (index + 1 < points.Length)
					{
						points[index + 1] += delta;
					}
				}
			}

			points[index] = point;
			EnforceMode(index);
		}

		public BezierControlPointMode GetControlPointMode(int index)
		{
			// Maps a point to its anchor's mode: indices 0-1 use mode 0, indices 2-4 use mode 1
			// and indices 5-7 use mode 2.
			return modes[(index + 1) / 3];
		}

		public void SetControlPointMode(int index, BezierControlPointMode mode)
		{
			int modeIndex = (index + 1) / 3;
			modes[modeIndex] = mode;
			if (loop)
			{
				// In a loop the shared first/last anchor keeps the same mode in both slots.
				if (modeIndex == 0)
				{
					modes[modes.Length - 1] = mode;
				}
				else if (modeIndex == modes.Length - 1) {
					modes[0] = mode;
				}
			}
			EnforceMode(index);
		}

		private void EnforceMode(int index)
		{
			int modeIndex = (index + 1) / 3;
			BezierControlPointMode mode = modes[modeIndex];
			// Free anchors, and the ends of an open curve, have no opposite handle to adjust.
			if (mode == BezierControlPointMode.Free || !loop && (modeIndex == 0 || modeIndex == modes.Length - 1))
			{
				return;
			}

			int middleIndex = modeIndex * 3;
			int fixedIndex, enforcedIndex;
			// The edited handle stays fixed and the opposite one is rewritten. When the anchor
			// itself moves, the before-handle is the fixed one. Neighbours out of range wrap to
			// Length - 2 or 1, skipping the shared end anchor.
			if (index <= middleIndex)
			{
				fixedIndex = middleIndex - 1;
				if (fixedIndex < 0)
				{
					fixedIndex = points.Length - 2;
				}
				enforcedIndex = middleIndex + 1;
				if (enforcedIndex >= points.Length)
				{
					enforcedIndex = 1;
				}
			}
			else 
			{
				fixedIndex = middleIndex + 1;
				if (fixedIndex >= points.Length)
				{
					fixedIndex = 1;
				}
				enforcedIndex = middleIndex - 1;
				if (enforcedIndex < 0)
				{
					enforcedIndex = points.Length - 2;
				}
			}

			Vector3 middle = points[middleIndex];
			Vector3 enforcedTangent = middle - points[fixedIndex];

			// Mirrored reflects the fixed handle through the anchor, while Aligned keeps the
			// enforced handle's own length. Example: anchor (0,0,0), fixed (-1,0,0) and enforced
			// (0,2,0) give (1,0,0) when Mirrored and (2,0,0) when Aligned.
			if (mode == BezierControlPointMode.Aligned)
			{
				enforcedTangent = enforcedTangent.normalized * Vector3.Distance(middle, points[enforcedIndex]);
			}

			points[enforcedIndex] = middle + enforcedTangent;
		}

		//Returns the amount of splines in the curve, excluding the start/end points of each and excluding tangents.
		public int CurveCount => (points.Length - 1) / 3;

		//Returns points position based on distance.
		public Vector3 GetPoint(float t)
		{
			int i;
			// Needs at least 4 points. Any t of 1 or more uses the end of the last curve, which
			// the integer split would index past. Otherwise t picks a curve and a local t: with 2
			// curves, t = 0.75 gives 1.5, which is curve 1 (points 3 to 6) at local 0.5.
			if (t >= 1.0f)
			{
				t = 1.0f;
				i = points.Length - 4;
			}
			else
			{
				t = Mathf.Clamp01(t) * CurveCount;
				//Typecast (int)
				i = (int)t;
				//Substraction (-)
				t -= i;
				i *= 3;
			}

			return GetPoint(points[i], points[i + 1], points[i + 2], points[i + 3], t);
		}

		//Returns the tangent at the specified position.
		public Vector3 GetVelocity(float t)
		{
			int i;
			if (t >= 1.0f)
			{
				t = 1.0f;
				i = points.Length - 4;
			}
			else
			{
				t = Mathf.Clamp01(t) * CurveCount;
				// Typecast (int)
				i = (int)t;
				// Substraction (-)
				t -= i;
				i *= 3;
			}

			return GetFirstDerivative(points[i], points[i + 1], points[i + 2], points[i + 3], t);
		}

		//Returns the orientation normalized.
		public Vector3 GetDirection(float t)
		{
			return GetVelocity(t).normalized;
		}

		public void AddCurve()
		{
			Vector3 point = points[points.Length - 1];
			// Resizes the array "points" to have new length
			Array.Resize(ref points, points.Length + 3);
			// New points are spaced 1 unit apart along x past the last anchor. The new mode copies
			// the previous one, and the old end anchor, now at points.Length - 4, gets its handles
			// enforced.
			point.x += 1f;
			points[points.Length - 3] = point;
			point.x += 1f;
			points[points.Length - 2] = point;
			point.x += 1f;
			points[points.Length - 1] = point;
			
			// Enforce the mode type, I guess.
			Array.Resize(ref modes, modes.Length + 1);
			modes[modes.Length - 1] = modes[modes.Length - 2];
			EnforceMode(points.Length - 4);

			if (loop)
			{
				// A loop closes by setting the new last anchor onto the first.
				points[points.Length - 1] = points[0];
				modes[modes.Length - 1] = modes[0];
				EnforceMode(0);
			}
		}

		public void InitSpline()
		{
			// Only builds the default when there is no spline yet; an existing spline is kept.
			if (points ==null || points.Length <= 0)
			{
				Reset();
			}
		}

		public void Reset()
		{
			// Default: one straight curve along x with two Free anchors, matching the rule of 3n +
			// 1 points and n + 1 modes.
			points = new[] {
				new Vector3(1f, 0f, 0f),
				new Vector3(2f, 0f, 0f),
				new Vector3(3f, 0f, 0f),
				new Vector3(4f, 0f, 0f)
			};
			
			modes = new[] {
				BezierControlPointMode.Free,
				BezierControlPointMode.Free
			}; 
		}

		public enum BezierControlPointMode
		{
			Free,
			Aligned,
			Mirrored
		}

		//Different orientation setups for rotation.
		public enum DirectionVector
		{
			UP,
			DOWN,
			FORWARD,
			BACKWARD,
			LEFT,
			RIGHT
		}

		//Different types of patterns to set.
		public enum TYPE
		{
			DELAY,
			ROTATION,
			SCALE,
			POSITION,
			SPLINE
		}

		//Quadratic BEZIER curve
		private Vector3 GetPoint(Vector3 p0, Vector3 p1, Vector3 p2, float t)
		{
			t = Mathf.Clamp01(t);
			float oneMinusT = 1.0f - t;
			return
				oneMinusT * oneMinusT * p0 +
				2.0f * oneMinusT * t * p1 +
				t * t * p2;
		}

		private Vector3 GetFirstDerivative (Vector3 p0, Vector3 p1, Vector3 p2, float t) {
			return
				2.0f * (1.0f - t) * (p1 - p0) +
				2.0f * t * (p2 - p1);
		}

		//Cubic BEZIER curve
		private Vector3 GetPoint(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
		{
			t = Mathf.Clamp01(t);
			float i = 1.0f - t;  //Explicit to show the "i"

			// Cubic Bernstein weights; at t = 0.5 they are 1/8, 3/8, 3/8 and 1/8.
			return
				i * i * i * p0 +
				3.0f * i * i * t * p1 +
				3.0f * i * t * t * p2 +
				t * t * t * p3;
		}

		private Vector3 GetFirstDerivative(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t) {
			t = Mathf.Clamp01(t);
			float oneMinusT = 1.0f - t;
			return
				3.0f * oneMinusT * oneMinusT * (p1 - p0) +
				6.0f * oneMinusT * t * (p2 - p1) +
				3.0f * t * t * (p3 - p2);
		}
	}
}
