/*
 * Extends the Urho GUI button with a settable label, a disabled state and a Clicked callback. The
 * constructor wires hover, press and release handlers that recolor the button only while it is
 * enabled, and releasing an enabled button raises Clicked.
 */
using System;
using Urho;
using Urho.Gui;

namespace UniversalTools.Models.GridMatching
{
    public class UiButton : Button
    {
        /// <summary>
        /// Plain delegate field, invoked with the release arguments; when unset the call is
        /// skipped.
        /// </summary>
        public Action<ReleasedEventArgs> Clicked;

        private Text _text;
        
        public Text Text
        {
            get { return _text;}
            set
            {
                // Assigning the same element again is ignored, so it is not added as a child
                // twice.
                if (value == _text)
                {
                    return;
                }
                _text = value;
                AddChild(value);
            }
        }

        private bool _isDisabled;

        public bool IsDisabled
        {
            get { return _isDisabled; }
            set
            {
                if (value == _isDisabled)
                {
                    return;
                }
                _isDisabled = value;

                // Disabled shows a light grey background with grey text, enabled restores white
                // with black text; Text must be set before this changes, since its color is set
                // too.
                if (value)
                {
                    SetColor(new Color(0.95686275f, 0.95686275f, 0.95686275f, 1f));
                    Text.SetColor(new Color(0.7019608f, 0.7019608f, 0.7019608f, 1f));
                }
                else
                {
                    SetColor(Color.White);
                    Text.SetColor(Color.Black);
                }
            }
        }

        public UiButton()
        {
            HoverBegin += args =>
            {
                if (!IsDisabled)
                {
                    args.Element.SetColor(new Color(0.8627451f, 0.8627451f, 0.8627451f, 1f));
                }
            };

            HoverEnd += args =>
            {
                if (!IsDisabled)
                {
                    args.Element.SetColor(Color.White);
                }
            };

            Pressed += args =>
            {
                if (!IsDisabled)
                {
                    args.Element.SetColor(Color.Gray);
                }
            };

            Released += args =>
            {
                if (!IsDisabled)
                {
                    // Restores white after the grey pressed color, then fires Clicked; disabled
                    // buttons neither recolor nor fire.
                    args.Element.SetColor( Color.White);
                    Clicked?.Invoke(args);
                }
            };
        }
    }
}
