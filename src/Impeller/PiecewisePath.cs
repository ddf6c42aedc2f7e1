using System;
using System.Collections.Generic;
using System.Linq;

namespace Impeller
{
    // "Pieces" of the path are lerped over time using inertialess interpolation. Each lerped
    // segment of the path contains its initial position, final position, and how much time should
    // pass while lerping between them.
    public sealed class PiecewisePath
    {
        public PiecewisePath()
            : this(Vector2.Zero)
        {
        }

        public PiecewisePath(Vector2 initialPosition)
        {
            // Queues a zero-duration segment and advances by zero, so the position snaps to
            // initialPosition and the segment list ends up empty.
            MoveTo(initialPosition);
        }

        private static readonly float Epsilon = 0.0001f;

        private float progress = 0f;
        
        private Vector2 currentPosition;

        private List<Segment> segments = new List<Segment>();
        
        // If a lerp curve vector was defined using SetCurvinessOfNextLerp(), then it is stored here.
        private Vector2 curveOfNextLerp = Vector2.Zero;

        public bool IsAtFinalPosition
        {
            // True whenever no segments are queued; a zero-duration wait or move is consumed on
            // the next Advance, even Advance(0).
            get { return segments.Count == 0; }
        }

        public Vector2 CurrentPosition
        {
            get { return currentPosition; }
        }
        
        // Returns the final position of the last segment, or line. If we're not moving, this is also 
        // the same as CurrentPosition.
        public Vector2 FinalPosition
        {
            get {
                if (segments.Count > 0) {
                    var segment = segments[segments.Count - 1];
                    // Evaluates the last segment at its full duration; for a curved segment the
                    // curve offset is zero there, so this is the plain end point.
                    return segment.At(segment.Duration);
                }
                return currentPosition;
            }
        }

        // Updates CurrentPosition to a point somewhere on our path.
        public void Advance(float seconds)
        {
            // Leftover time carries across segments, so one large step can finish several segments
            // in a single call.
            var secondsRemaining = seconds;
            
            Maybe<Segment> firstSegment = Maybe.Nothing;
            do {
                firstSegment = segments.FirstOrNothing();
                if (firstSegment.HasValue) {
                    var segment = firstSegment.Value;
                    var timeLeftInSegment = segment.Duration - progress;
                    // Uses <= so a segment whose remaining time exactly matches the step is
                    // finished and removed rather than left at its end.
                    if (timeLeftInSegment <= secondsRemaining) {
                        currentPosition = segment.EndPosition;
                        segments.RemoveAt(0);
                        progress = 0f;
                        // Only the time the segment actually needed is subtracted. For example,
                        // 0.3s left in the segment with a 1.0s step leaves 0.7s for the next
                        // segment.
                        secondsRemaining -= timeLeftInSegment;
                    }
                    else {
                        progress += secondsRemaining;
                        secondsRemaining = 0f;
                    }
                }
                else {
                    // We don't have a first segment because we're stopping.
                    progress = 0;
                    break;
                }
            } while(secondsRemaining > 0);

            // After the loop, the position is re-evaluated on whichever segment is now first, so a
            // newly started segment reflects its progress.
            firstSegment = segments.FirstOrNothing();
            if (firstSegment.HasValue) {
                // A segment queued with partial progress starts at its InitialProgress instead of
                // at zero.
                if (progress < firstSegment.Value.InitialProgress) progress = firstSegment.Value.InitialProgress;
                currentPosition = firstSegment.Value.At(progress);
            }
        }
        
        // Stops advancing our path.
        public void Stop()
        {
            segments.Clear();
            progress = 0;
        }
        
        public void MoveTo(Vector2 position)
        {
            // A zero-duration linear lerp followed by Advance(0) makes the move take effect
            // immediately, but only after every queued segment is also consumed, because a zero
            // advance finishes zero-time segments only.
            LerpTo(position, 0f, InterpFuncs.Linear);
            Advance(0);
        }

        // After any previously queued lerps, begins lerping toward endPosition using the given interpolation
        // function.
        public void LerpTo(Vector2 endPosition, float durationInSeconds, InterpFunc lerpType)
        {
            LerpToWithPartialProgress(endPosition, durationInSeconds, 0f, lerpType);
        }
        
        // Moves at a fixed speed to an ending position.
        public void LerpWithFixedSpeedTo(Vector2 endPosition, float pixelsPerSecond, InterpFunc lerpType)
        {
            if(pixelsPerSecond <= 0)
            {
                // A non-positive speed is clamped to Epsilon, which gives a very long duration
                // instead of a division by zero.
                pixelsPerSecond = Epsilon;
                Verify.Expect(pixelsPerSecond > 0, "cannot lerp at a speed of zero or less");
            }
            // Distance is measured from where the queued path ends, not from the current position.
            var distance = (endPosition - FinalPosition).Length;    
            var duration = distance / pixelsPerSecond;
            LerpToWithPartialProgress(endPosition, duration, 0f, lerpType);
        }

        // Same as LerpTo, but also specifies the initial progress along the lerp curve. The lerp is set up
        // so that it passes through FinalPosition after initialProgressInSeconds have elapsed on it.
        //
        // To specify that a lerp should skip the first 2 seconds, simply specify an initialProgress.
        public void LerpToWithPartialProgress(Vector2 endPosition, float durationInSeconds,
                                              float initialProgressInSeconds, InterpFunc lerpType)
        {
            var startPosition = FinalPosition;
            // Epsilon stops the division from being by zero for instant lerps; the stored Duration
            // keeps the caller's value.
            var absDuration = Math.Max(durationInSeconds, Epsilon);
            var percentStartProgress = initialProgressInSeconds / absDuration;
            Verify.Expect((percentStartProgress >= 0f), "lerp time should not be negative");
            Vector2 beginPosition;
            if (percentStartProgress > 0f) {
                // Solves for the begin position from which interpolating toward endPosition by
                // percentStartProgress yields startPosition.
                beginPosition = (startPosition - (percentStartProgress * endPosition)) / (1f - percentStartProgress);
            }
            else {
                beginPosition = startPosition;
            }
            
            segments.Add(new Segment {
                BeginPosition = beginPosition,
                EndPosition = endPosition,
                Duration = durationInSeconds,
                InitialProgress = initialProgressInSeconds,
                InterpFunc = lerpType,
                Curve = curveOfNextLerp
            });
            // A curve applies to one lerp only, so it is reset once used.
            curveOfNextLerp = Vector2.Zero;
        }

        // Begins movement right away to the new end position. More expensive function: involves
        // allocating a lerp, and manipulating/reallocating a bunch of other stuff.
        public void InterruptAndLerpTo(Vector2 endPosition, float durationInSeconds,
                        InterpFunc lerpType)
        {
            // Retargets the interrupted segment so that, once the new segment finishes, it resumes
            // from endPosition with its progress kept.
            if (segments.Count > 0) {
                var currentSegment = segments[0];
                currentSegment.BeginPosition = endPosition;
                currentSegment.InitialProgress = progress;
            }

            // Starts from currentPosition, so the inserted move begins exactly where the object is
            // now.
            this.segments.Insert(0, new Segment {
                BeginPosition = currentPosition,
                EndPosition = endPosition,
                Duration = durationInSeconds,
                InterpFunc = lerpType,
                Curve = curveOfNextLerp
            });
            curveOfNextLerp = Vector2.Zero;
            // The progress of the interrupted segment was saved above as its InitialProgress, so
            // the shared counter now belongs to the new front segment.
            progress = 0f;
        }
        
        public void InterruptAndWait(float durationInSeconds)
        {
            // Lerping from the current position to itself holds still for the duration.
            InterruptAndLerpTo(currentPosition, durationInSeconds, InterpFuncs.Linear);
        }
        
        public void Wait(float durationInSeconds)
        {
            // Lerping from FinalPosition to itself appends a pause after the queued moves.
            LerpTo(FinalPosition, durationInSeconds, InterpFuncs.Linear);
        }

        // Can be used to specify a magnitude and orientation of the curviness of the next lerp that's 
        // used. This can be any 2-dimensional vector.
        public void SetCurvinessOfNextLerp(Vector2 curveVector)
        {
            curveOfNextLerp = curveVector;
        }

        // A single lerped piece of the path, from its begin position to its end position.
        sealed class Segment
        {
            public Vector2 BeginPosition;
            public Vector2 EndPosition;
            public InterpFunc InterpFunc;
            public Vector2 Curve;
            public float InitialProgress;
            public float Duration = 1f;

            public Vector2 At(float time)
            {
                // A zero or negative duration jumps straight to the end position.
                if(Duration > 0f) {
                    var fractionComplete = time / Duration;
                    var curveOffset = 0f;
                    if (Curve != Vector2.Zero) {
                        // This is shaped like (1 - cos(2 * x * pi)) / 2. It rises from zero to one and back to zero.
                        curveOffset = (float) (0.50 + 0.50 * -Math.Cos(2 * fractionComplete * Math.PI));
                    }
                    // The curve offset is added on top of the interpolated point, perpendicular or
                    // not, scaled by Curve; it is zero at both ends and full Curve at the
                    // midpoint.
                    var p = Utility.Interp(BeginPosition, EndPosition, fractionComplete, this.InterpFunc);
                    return p + curveOffset * Curve;
                }
                else {
                    return EndPosition;
                }
            }
        }
    }

    // Struct for pairing up client-defined enum variants and frames.
    public struct PreRenderedFrame
    {
        public readonly AnimationVariant Variant;
        public readonly FirstOrLast Frame;
        
        public PreRenderedFrame(AnimationVariant variant, FirstOrLast frame)
        {
            Variant = variant;
            Frame = frame;
        }
    }
}
