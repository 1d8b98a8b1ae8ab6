using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Talbevia.Extensions;
using Calnolin.Extensions;

namespace Talbevia
{
	/// <summary>
	/// Attached properties that let an element inside a Canvas be dragged and keep it anchored to a
	/// container side while the container or element resizes.
	/// </summary>
	public static class CanvasHelper
	{
		public static readonly DependencyProperty IsDraggingEnabledProperty =
			DependencyProperty.RegisterAttached("IsDraggingEnabled", typeof(bool), typeof(CanvasHelper), new FrameworkPropertyMetadata(false, OnIsDraggingEnabledCallback));

		public static readonly DependencyProperty IsEnabledProperty =
			DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(CanvasHelper), new FrameworkPropertyMetadata(false, OnIsEnabledCallback));

		private static readonly DependencyProperty HelperObjectProperty =
			DependencyProperty.RegisterAttached("HelperObject", typeof(Helper), typeof(CanvasHelper), new FrameworkPropertyMetadata(null));

		private static readonly DependencyProperty InitialPositionAnchorProperty =
			DependencyProperty.RegisterAttached("InitialPositionAnchor", typeof(Side), typeof(CanvasHelper), new FrameworkPropertyMetadata(Side.Left | Side.Top));

		private static readonly DependencyProperty InitialPositionProperty =
			DependencyProperty.RegisterAttached("InitialPosition", typeof(Point), typeof(CanvasHelper), new FrameworkPropertyMetadata(default(Point)));

		private static readonly DependencyProperty SideAnchorProperty =
			DependencyProperty.RegisterAttached("SideAnchor", typeof(Side), typeof(CanvasHelper), new FrameworkPropertyMetadata(Side.None));

		public static Point GetInitialPosition(UIElement target)
		{
			return (Point) target.GetValue(InitialPositionProperty);
		}

		public static Side GetInitialPositionAnchor(UIElement target)
		{
			return (Side) target.GetValue(InitialPositionAnchorProperty);
		}

		public static bool GetIsEnabled(UIElement target)
		{
			return (bool) target.GetValue(IsEnabledProperty);
		}

		public static Side GetSideAnchor(UIElement target)
		{
			return (Side) target.GetValue(SideAnchorProperty);
		}

		public static void SetInitialPosition(UIElement target, Point point)
		{
			target.SetValue(InitialPositionProperty, point);
		}

		public static void SetInitialPositionAnchor(UIElement target, Side value)
		{
			target.SetValue(InitialPositionAnchorProperty, value);
		}

		public static void SetIsDraggingEnabled(UIElement target, bool value)
		{
			target.SetValue(IsDraggingEnabledProperty, value);
		}

		public static void SetIsEnabled(UIElement target, bool value)
		{
			target.SetValue(IsEnabledProperty, value);
		}

		public static void SetSideAnchor(UIElement target, Side value)
		{
			target.SetValue(SideAnchorProperty, value);
		}

		/// <summary>
		/// IsEnabled is set first so the helper exists; its callback already reads the new
		/// IsDraggingEnabled value.
		/// </summary>
		private static void OnIsDraggingEnabledCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			d.SetValue(IsEnabledProperty, true);

			var helper = (Helper) d.GetValue(HelperObjectProperty);
			helper.IsDraggingEnabled = (bool) e.NewValue;
		}

		private static void OnIsEnabledCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if ((bool) e.NewValue)
			{
				// A second enable keeps the existing helper, so handlers are never attached twice.
				if (d.GetValue(HelperObjectProperty) != null) return;

				// Throws NotSupportedException unless the element already has a Canvas ancestor in
				// the visual tree.
				var helper = new Helper((FrameworkElement) d)
				{
					IsDraggingEnabled = (bool) d.GetValue(IsDraggingEnabledProperty)
				};

				d.SetValue(HelperObjectProperty, helper);
			}
			else
			{
				d.GetValue(HelperObjectProperty).Free();
				d.SetValue(HelperObjectProperty, null);
			}
		}

		private class Helper : IDisposable
		{
			/// <summary>
			/// Null until a drag or initial placement fixes the anchor; afterwards resizes reuse it
			/// instead of recomputing it from the element's centre.
			/// </summary>
			private Matrix? _elementAnchorMatrix;
			private Size _elementSize;
			private bool _isDragging;
			private Point _mousePosition;

			public Helper(FrameworkElement element)
			{
				if (element == null) throw new ArgumentNullException("element");

				_elementSize = Size.Empty;
				Element = element;
				Container = FindParentElement<Canvas>(Element);

				if (Container == null)
					throw new NotSupportedException("Element must be nested in Canvas");

				Element.MouseMove += OnMouseMove;
				Element.MouseLeftButtonDown += OnMouseLeftButtonDown;
				Element.MouseLeftButtonUp += OnMouseLeftButtonUp;
				Element.SizeChanged += OnElementSizeChanged;
				Container.SizeChanged += OnContainerSizeChanged;
			}

			public bool IsDraggingEnabled { get; set; }

			private FrameworkElement Container { get; }

			private Size ContainerSize
			{
				get { return new Size(Container.ActualWidth, Container.ActualHeight); }
			}

			private FrameworkElement Element { get; }

			private Size ElementSize
			{
				get { return new Size(Element.ActualWidth, Element.ActualHeight); }
			}

			public void Dispose()
			{
				Element.MouseMove -= OnMouseMove;
				Element.MouseLeftButtonDown -= OnMouseLeftButtonDown;
				Element.MouseLeftButtonUp -= OnMouseLeftButtonUp;
				Element.SizeChanged -= OnElementSizeChanged;
				Container.SizeChanged -= OnContainerSizeChanged;
			}

			private static T FindParentElement<T>(UIElement element) where T : class
			{
				if (element == null) throw new ArgumentNullException("element");

				var parent = VisualTreeHelper.GetParent(element);

				while (parent != null && !(parent is T))
				{
					parent = VisualTreeHelper.GetParent(parent);
				}

				return parent as T;
			}

			private void OnContainerSizeChanged(object sender, SizeChangedEventArgs e)
			{
				var previousSize = e.PreviousSize;

				// Container.ActualSize is Zero on initialization
				if (previousSize.IsZero()) return;

				// Rely on Element here, because Element.ActualSize may be changed to zero on window resizing
				var position = GetPosition();

				// Normal behaviour when infinity - element has no any position yet, and there is nothin to update
				if (position.IsNanOrInfinity()) return;

				// Restore element size if previously Element.Actual size has been changed
				var elementSize = !ElementSize.IsZero() ? ElementSize : _elementSize;

				// Use cached matrix to keep element anchor (e.g. Right/Top) on its correct side while resizing
				var anchorMatrix = _elementAnchorMatrix ?? GetAnchorMatrix(position, e.PreviousSize);

				// Offset from top-left to the anchored corner, e.g. a 100x50 element with M11 = 1,
				// M22 = 0 gives (100, 0).
				var transform = new Vector(elementSize.Width, elementSize.Height) * anchorMatrix;

				// Element relative position and container size for previous container size
				// E.g.
				// Prev container size: [1000, 1000]
				// Element angle offset position: [100, 100]
				// Element relative position: [0.1; 0.1] - (100 / [1000 - 0, 1000 - 0])
				position += transform;

				var relX = position.X/previousSize.Width;
				var relY = position.Y/previousSize.Height;
				// New element angle positions, relative to new container size: [150, 30]

				// By design anchor corner should always have zero or maximum offset value relative to container size
				// X value can be: 0, Container.ActualWidth
				// Y value can be: 0, Container.ActualHeight
				position = new Point(relX*e.NewSize.Width, relY*e.NewSize.Height);
				// E.g. corner (900, 100) in 1000x1000 becomes (450, 50) in 500x500; minus (100, 0)
				// the element sits at (350, 50).
				position -= transform;

				SetPosition(position);
			}

			private void OnElementSizeChanged(object sender, SizeChangedEventArgs e)
			{
				// Element can be collapsed and have zero actual size
				if (!e.NewSize.IsZero())
				{
					// ElementSize switch from positive to Zero value on parent size changing, so memorize it here
					_elementSize = e.NewSize;
				}

				var position = GetPosition();

				// Infinity is Ok, but it indicates case when an element has no any position yet
				if (position.IsNanOrInfinity())
				{
					UpdateInitialPosition();
					return;
				}

				// Resizing during a drag leaves the position to the mouse.
				if (_isDragging) return;

				// If none of anchors is presents, use container side(bottom\right).
				// If at least one of anchors(Right\Bottom) is present - use it.
				var elementAnchorMatrix = _elementAnchorMatrix ?? GetAnchorMatrix(position, ContainerSize);

				// Use relative offset depends on anchor
				// X and Y values can be: 0, 0.5, 1, where
				// 0 - Left or Top anchor
				// 0.5 - centre (both opposite anchors)
				// 1 - Right or Bottom anchor respectively
				if (elementAnchorMatrix.M11 != 0)
				{
					// Keeps the anchored point fixed: X 800 with width 100 growing to 120 moves X
					// to 780, so the right edge stays at 900; a centred element moves by half.
					position.X -= (e.NewSize.Width - e.PreviousSize.Width) * elementAnchorMatrix.M11;
				}

				if (elementAnchorMatrix.M22 != 0)
				{
					position.Y -= (e.NewSize.Height - e.PreviousSize.Height) * elementAnchorMatrix.M22;
				}

				SetPosition(position);
			}

			private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
			{
				if (!IsDraggingEnabled) return;

				_isDragging = true;
				_mousePosition = e.GetPosition(Container);

				// Capture keeps MouseMove arriving when the pointer leaves the element mid-drag.
				Element.CaptureMouse();
			}

			private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
			{
				_isDragging = false;
				Element.ReleaseMouseCapture();
			}

			private void OnMouseMove(object sender, MouseEventArgs e)
			{
				if (!_isDragging || e.LeftButton != MouseButtonState.Pressed) return;

				var position = GetPosition();
				var relativeMousePosition = e.GetPosition(Container);

				// Moves by the pointer delta since the last event, measured in container
				// coordinates.
				position = new Point(
					position.X + relativeMousePosition.X - _mousePosition.X,
					position.Y + relativeMousePosition.Y - _mousePosition.Y);

				position = SetPosition(position);

				_mousePosition = relativeMousePosition;
				// The anchor follows the coerced position, so the element sticks to whichever half
				// of the container it was dropped in.
				_elementAnchorMatrix = GetAnchorMatrix(position, ContainerSize);
			}

			/// <summary>
			/// SideAnchor pins one axis to an edge; combined flags match no case and pin nothing.
			/// The result is clamped to [0, container - element], and 0 wins when the element is
			/// larger. E.g. Right with container width 1000 and element width 100 gives x 900.
			/// </summary>
			private Point CoercePosition(Point point)
			{
				var x = point.X;
				var y = point.Y;
				var side = GetSideAnchor(Element);

				switch (side)
				{
					case Side.Left:
						x = 0;
						break;

					case Side.Right:
						x = Container.ActualWidth;
						break;

					case Side.Top:
						y = 0;
						break;

					case Side.Bottom:
						y = Container.ActualHeight;
						break;
				}

				x = Math.Max(0, Math.Min(x, Container.ActualWidth - Element.ActualWidth));
				y = Math.Max(0, Math.Min(y, Container.ActualHeight - Element.ActualHeight));

				return new Point(x, y);
			}

			/// <summary>
			/// 1 on an axis when the element's centre lies past the container's centre, else 0;
			/// e.g. X 500, width 100, container 1000 gives M11 = 1.
			/// </summary>
			private Matrix GetAnchorMatrix(Point position, Size containerSize)
			{
				var e = Element;

				return new Matrix
				{
					M11 = (position.X + e.ActualWidth/2) > containerSize.Width/2 ? 1 : 0,
					M22 = (position.Y + e.ActualHeight/2) > containerSize.Height/2 ? 1 : 0
				};
			}

			/// <summary>
			/// 0 for Left/Top, 1 for Right/Bottom, 0.5 when both opposite flags are set; None means
			/// Left|Top.
			/// </summary>
			private Matrix GetAnchorMatrix(Side side)
			{
				// If none of anchors is presents, use left and top
				if (side == Side.None)
				{
					side = Side.Left | Side.Top;
				}

				var x = 0.0d;
				var y = 0.0d;

				if (side.HasFlag(Side.Top))
				{
					y = side.HasFlag(Side.Bottom) ? .5 : 0;
				}
				else if (side.HasFlag(Side.Bottom))
				{
					y = side.HasFlag(Side.Top) ? .5 : 1;
				}

				if (side.HasFlag(Side.Left))
				{
					x = side.HasFlag(Side.Right) ? .5 : 0;
				}
				else if (side.HasFlag(Side.Right))
				{
					x = side.HasFlag(Side.Left) ? .5 : 1;
				}

				return new Matrix {M11 = x, M22 = y};
			}

			/// <summary>
			/// Canvas.GetLeft and GetTop return NaN while unset, which callers treat as not yet
			/// positioned.
			/// </summary>
			private Point GetPosition()
			{
				return new Point(
					Canvas.GetLeft(Element),
					Canvas.GetTop(Element));
			}

			private Point SetPosition(Point point)
			{
				// Apply restrictions once to keep visual position consistent
				point = CoercePosition(point);

				Canvas.SetLeft(Element, point.X);
				Canvas.SetTop(Element, point.Y);

				return point;
			}

			/// <summary>
			/// InitialPosition is a fraction of the container size; a NaN or infinite axis takes
			/// the other's value, and both NaN throws. E.g. container 1000x500, (0.1, 0.2), anchor
			/// Right|Top, width 200: p (100, 100), X mirrored to 900, minus the width gives 700,
			/// 100 from the right edge.
			/// </summary>
			private void UpdateInitialPosition()
			{
				var initialPosition = CanvasHelper.GetInitialPosition(Element);
				var initialPositionAnchor = GetInitialPositionAnchor(Element);

				// Must make sense to accept position
				if (initialPosition.X.IsNanOrInfinity() && initialPosition.Y.IsNanOrInfinity())
				{
					throw new ArgumentException("InitialPositionProperty");
				}

				var p = new Point(
					Container.ActualWidth*initialPosition.X,
					Container.ActualHeight*initialPosition.Y);

				if (p.X.IsNanOrInfinity())
				{
					p.X = p.Y;
				}

				if (p.Y.IsNanOrInfinity())
				{
					p.Y = p.X;
				}

				_elementAnchorMatrix = GetAnchorMatrix(initialPositionAnchor);

				var t = new Vector(Element.ActualWidth, Element.ActualHeight)*_elementAnchorMatrix.Value;

				if (t.X != 0)
				{
					p.X = Container.ActualWidth - p.X;
				}

				if (t.Y != 0)
				{
					p.Y = Container.ActualHeight - p.Y;
				}

				SetPosition(p - t);
			}
		}
	}
}
