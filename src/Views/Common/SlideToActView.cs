/*
 * Stacks the track, the fill and the thumb in one grid cell, with later children on top, and moves
 * the thumb with a pan gesture. During the drag, the thumb's TranslationX and the fill's width
 * follow the finger. When the gesture ends, everything is reset, and SlideCompleted is raised only
 * if the thumb had reached the end.
 */
using System;
using Xamarin.Forms;

namespace PridaRex.Views.Common
{
    /// <summary>
    /// "Deslizar para confirmar": el Thumb se arrastra sobre TrackBar, FillBar crece detrás de él y,
    /// al llegar al final, se lanza SlideCompleted y todo vuelve al inicio.
    /// </summary>
    public class SlideToActView : ContentView
    {
        private readonly Grid _grid = new Grid();
        private readonly ContentView _thumb = new ContentView { HorizontalOptions = LayoutOptions.Start };
        private readonly ContentView _trackBar = new ContentView();
        private readonly ContentView _fillBar = new ContentView { HorizontalOptions = LayoutOptions.Start, WidthRequest = 0 };
        /// <summary>
        /// The last clamped offset of the thumb, kept between Running updates so that the end of
        /// the gesture can tell how far it got.
        /// </summary>
        private double _x;

        public View Thumb
        {
            get => _thumb.Content;
            set => _thumb.Content = value;
        }

        public View TrackBar
        {
            get => _trackBar.Content;
            set => _trackBar.Content = value;
        }

        public View FillBar
        {
            get => _fillBar.Content;
            set => _fillBar.Content = value;
        }

        public event EventHandler SlideCompleted;

        public SlideToActView()
        {
            _grid.Children.Add(_trackBar);
            _grid.Children.Add(_fillBar);
            _grid.Children.Add(_thumb);

            var pan = new PanGestureRecognizer();
            pan.PanUpdated += OnPanUpdated;
            _thumb.GestureRecognizers.Add(pan);

            Content = _grid;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Makes the thumb as wide as the control is tall, so it is square.
            _thumb.WidthRequest = height;
        }

        private void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            // Example: a Width of 300 and a 50-wide thumb give a max of 250. A TotalX of 400
            // clamps to 250, and the fill grows to 300, reaching the thumb's right edge.
            double max = Math.Max(0, Width - _thumb.Width);
            switch (e.StatusType)
            {
                case GestureStatus.Running:
                    _x = Math.Max(0, Math.Min(max, e.TotalX));
                    _thumb.TranslationX = _x;
                    _fillBar.WidthRequest = _x + _thumb.Width;
                    break;
                case GestureStatus.Completed:
                case GestureStatus.Canceled:
                    // Stopping within 5 units of the end counts as complete (245 in the example).
                    // A cancelled gesture never completes, and neither does a control too narrow
                    // for its thumb.
                    bool completo = e.StatusType == GestureStatus.Completed && max > 0 && _x >= max - 5;
                    // The reset happens before the event, so handlers see the control back at its
                    // start.
                    Reiniciar();
                    if (completo) SlideCompleted?.Invoke(this, EventArgs.Empty);
                    break;
            }
        }

        /// <summary>
        /// Lanza SlideCompleted como lo haría un deslizamiento hasta el final.
        /// </summary>
        public void CompletarDeslizamiento()
        {
            Reiniciar();
            SlideCompleted?.Invoke(this, EventArgs.Empty);
        }

        private void Reiniciar()
        {
            _x = 0;
            _thumb.TranslationX = 0;
            _fillBar.WidthRequest = 0;
        }
    }
}
