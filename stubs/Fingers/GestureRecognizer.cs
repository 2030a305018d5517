// Stand-in for Fingers (namespace DigitalRubyShared): the GestureRecognizer base (state, StateUpdated callback, focus
// point and movement of its touches) and the LongPressGestureRecognizer the game derives from. FingersScript feeds them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DigitalRubyShared
{
    public enum GestureRecognizerState
    {
        Possible,
        Began,
        Executing,
        Ended,
        EndPending,
        Failed
    }

    public delegate void GestureRecognizerStateUpdatedDelegate(GestureRecognizer gesture);

    public struct GestureTouch
    {
        public int Id;
        public float X, Y, PreviousX, PreviousY;

        public GestureTouch(int id, float x, float y, float previousX, float previousY)
        {
            Id = id;
            X = x;
            Y = y;
            PreviousX = previousX;
            PreviousY = previousY;
        }

        public float DeltaX { get { return X - PreviousX; } }
        public float DeltaY { get { return Y - PreviousY; } }
    }

    public abstract class GestureRecognizer
    {
        public event GestureRecognizerStateUpdatedDelegate StateUpdated;

        public GestureRecognizerState State { get; private set; }
        public float FocusX { get; protected set; }
        public float FocusY { get; protected set; }
        public float DeltaX { get; protected set; }
        public float DeltaY { get; protected set; }

        /// <summary>Ended and Failed are reported, then the recogniser is Possible again.</summary>
        protected void SetState(GestureRecognizerState value)
        {
            State = value;
            if (StateUpdated != null)
            {
                StateUpdated(this);
            }
            if (value == GestureRecognizerState.Ended || value == GestureRecognizerState.Failed)
            {
                Reset();
            }
        }

        public virtual void Reset()
        {
            State = GestureRecognizerState.Possible;
        }

        protected void SetFocus(GestureTouch touch)
        {
            DeltaX = touch.X - FocusX;
            DeltaY = touch.Y - FocusY;
            FocusX = touch.X;
            FocusY = touch.Y;
        }

        protected abstract void TouchesBegan(GestureTouch touch);
        protected abstract void TouchesMoved(GestureTouch touch);
        protected abstract void TouchesEnded(GestureTouch touch);

        /// <summary>Once a frame, after the touches, with the frame's seconds.</summary>
        protected virtual void UpdateFrame(float deltaSeconds)
        {
        }

        internal void Process(List<GestureTouch> began, List<GestureTouch> moved, List<GestureTouch> ended, float deltaSeconds)
        {
            foreach (GestureTouch t in began)
            {
                TouchesBegan(t);
            }
            foreach (GestureTouch t in moved)
            {
                TouchesMoved(t);
            }
            foreach (GestureTouch t in ended)
            {
                TouchesEnded(t);
            }
            UpdateFrame(deltaSeconds);
        }
    }

    /// <summary>Begins once one touch has been held MinimumDurationSeconds without moving ThresholdUnits (inches); moves while held execute; lifting ends it.</summary>
    public class LongPressGestureRecognizer : GestureRecognizer
    {
        public float MinimumDurationSeconds { get; set; } = 0.6f;
        public float ThresholdUnits { get; set; } = 0.35f;

        int m_TouchId = -1;
        float m_Held;
        float m_StartX, m_StartY;

        public override void Reset()
        {
            base.Reset();
            m_TouchId = -1;
            m_Held = 0f;
        }

        protected override void TouchesBegan(GestureTouch touch)
        {
            if (m_TouchId >= 0)
            {
                return;
            }
            m_TouchId = touch.Id;
            m_Held = 0f;
            m_StartX = FocusX = touch.X;
            m_StartY = FocusY = touch.Y;
            DeltaX = DeltaY = 0f;
        }

        protected override void TouchesMoved(GestureTouch touch)
        {
            if (touch.Id != m_TouchId)
            {
                return;
            }
            if (State == GestureRecognizerState.Began || State == GestureRecognizerState.Executing)
            {
                SetFocus(touch);
                SetState(GestureRecognizerState.Executing);
                return;
            }
            float dx = touch.X - m_StartX, dy = touch.Y - m_StartY;
            float threshold = ThresholdUnits * Screen.dpi;
            if (dx * dx + dy * dy > threshold * threshold)
            {
                SetState(GestureRecognizerState.Failed);
            }
        }

        protected override void TouchesEnded(GestureTouch touch)
        {
            if (touch.Id != m_TouchId)
            {
                return;
            }
            if (State == GestureRecognizerState.Began || State == GestureRecognizerState.Executing)
            {
                SetFocus(touch);
                SetState(GestureRecognizerState.Ended);
            }
            else
            {
                SetState(GestureRecognizerState.Failed);
            }
        }

        protected override void UpdateFrame(float deltaSeconds)
        {
            if (m_TouchId < 0 || State != GestureRecognizerState.Possible)
            {
                return;
            }
            m_Held += deltaSeconds;
            if (m_Held >= MinimumDurationSeconds)
            {
                SetState(GestureRecognizerState.Began);
            }
        }
    }
}
