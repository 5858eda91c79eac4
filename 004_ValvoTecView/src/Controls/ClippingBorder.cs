/*
 * Border that clips its single child to a rounded rectangle matching the border's inner corner.
 * The clip is rebuilt on every render from the current size and corner radius. When the child is
 * swapped, the outgoing child gets back whatever local Clip it had before it was adopted.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace ValvoTec.View.Controls
{

    public class ClippingBorder : Border
    {
        /// <summary>
        /// One geometry instance is reused and mutated on each render rather than being
        /// reallocated.
        /// </summary>
        RectangleGeometry _clipRect = new RectangleGeometry();
        /// <summary>
        /// Holds the local Clip value the current child had before it was adopted, and is restored
        /// onto that child when it is replaced.
        /// </summary>
        object _oldClip;

        protected override void OnRender(DrawingContext dc)
        {
            OnApplyChildClip();

            base.OnRender(dc);
        }

        public override UIElement Child
        {
            get { return base.Child; }
            set
            {
                if (Child != value)
                {
                    if (Child != null)
                    {
                        Child.SetValue(UIElement.ClipProperty, _oldClip);
                    }
                    if (value != null)
                    {
                        _oldClip = value.ReadLocalValue(UIElement.ClipProperty);
                    }
                    else
                    {
                        _oldClip = null;
                    }
                    base.Child = value;
                }
            }
        }

        protected virtual void OnApplyChildClip()
        {
            UIElement child = Child;            // hoist to a local so that it will have stable code gen

            if (child != null)
            {
                // Only the top-left corner is used for all four corners, inset by half the left
                // border width. For example, CornerRadius.TopLeft 10 with BorderThickness.Left 4
                // gives radius 8. The Max keeps a thick border from producing a negative radius.
                double radius = Math.Max(0.0, this.CornerRadius.TopLeft - this.BorderThickness.Left * .5);

                _clipRect.RadiusX = _clipRect.RadiusY= radius;
                _clipRect.Rect = new Rect(Child.RenderSize);

                child.Clip = _clipRect;
            }
        }
    }
}
