/*
 * Shows a row of five tappable star labels, and the number of filled stars follows Rating. Tapping
 * a star calls Calificar with that star's 1-based position, which clamps the number, stores it in
 * Rating and raises OnRated. The change to Rating redraws the stars through Dibujar, which also
 * reapplies Size as the font size.
 */
using System;
using Xamarin.Forms;

namespace PridaRex.Views.Common
{
    /// <summary>
    /// Cinco estrellas ("★" elegida, "☆" no). Tocar una estrella (o llamar Calificar) pone Rating
    /// y lanza OnRated, salvo con ReadOnly.
    /// </summary>
    public class RatingView : ContentView
    {
        public static readonly BindableProperty RatingProperty =
            BindableProperty.Create(nameof(Rating), typeof(int), typeof(RatingView), 0, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((RatingView)b).Dibujar());

        public static readonly BindableProperty ReadOnlyProperty =
            BindableProperty.Create(nameof(ReadOnly), typeof(bool), typeof(RatingView), false);

        public static readonly BindableProperty SizeProperty =
            BindableProperty.Create(nameof(Size), typeof(double), typeof(RatingView), 30d,
                propertyChanged: (b, o, n) => ((RatingView)b).Dibujar());

        public int Rating
        {
            get => (int)GetValue(RatingProperty);
            set => SetValue(RatingProperty, value);
        }

        public bool ReadOnly
        {
            get => (bool)GetValue(ReadOnlyProperty);
            set => SetValue(ReadOnlyProperty, value);
        }

        public double Size
        {
            get => (double)GetValue(SizeProperty);
            set => SetValue(SizeProperty, value);
        }

        /// <summary>
        /// El usuario eligió una calificación.
        /// </summary>
        public event EventHandler OnRated;

        private readonly Label[] _estrellas = new Label[5];

        public RatingView()
        {
            var fila = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 2 };
            for (int i = 0; i < 5; i++)
            {
                // Copied on each iteration because the loop variable i is a single variable shared
                // by every lambda. Capturing i itself would make every tap see its value after the
                // loop.
                int estrellas = i + 1;
                var estrella = new Label { TextColor = Color.FromHex("#DC0083") };
                var tap = new TapGestureRecognizer();
                tap.Tapped += (s, e) => Calificar(estrellas);
                estrella.GestureRecognizers.Add(tap);
                _estrellas[i] = estrella;
                fila.Children.Add(estrella);
            }
            Content = fila;
            // Draws the first, empty stars, since the defaults (Rating 0, Size 30) never trigger
            // the propertyChanged callbacks.
            Dibujar();
        }

        /// <summary>
        /// Califica con el número de estrellas dado (1 a 5), como si el usuario lo tocara.
        /// </summary>
        public void Calificar(int estrellas)
        {
            if (ReadOnly) return;
            // Clamps to 1..5, so 0 becomes 1 and 7 becomes 5. OnRated is raised even when the
            // value equals the current Rating, in which case there is no redraw.
            Rating = Math.Max(1, Math.Min(5, estrellas));
            OnRated?.Invoke(this, EventArgs.Empty);
        }

        private void Dibujar()
        {
            for (int i = 0; i < 5; i++)
            {
                // With Rating 3, stars 0 to 2 are filled: ★★★☆☆. A Rating set through binding
                // outside 1..5 simply fills none or all of them.
                _estrellas[i].Text = i < Rating ? "★" : "☆";
                _estrellas[i].FontSize = Size;
            }
        }
    }
}
