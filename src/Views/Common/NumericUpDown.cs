/*
 * Shows a horizontal row with a minus button, a label for Value and a plus button. Each button
 * changes Value by Step, and the label follows Value through its propertyChanged callback. Value
 * binds two-way by default, so the count flows back to the bound source.
 */
using Xamarin.Forms;

namespace PridaRex.Views.Common
{
    /// <summary>
    /// Selector numérico: botones "-" y "+" que cambian Value de Step en Step, sin bajar de Minimum.
    /// </summary>
    public class NumericUpDown : ContentView
    {
        public static readonly BindableProperty MinimumProperty =
            BindableProperty.Create(nameof(Minimum), typeof(int), typeof(NumericUpDown), 0);

        public static readonly BindableProperty StepProperty =
            BindableProperty.Create(nameof(Step), typeof(int), typeof(NumericUpDown), 1);

        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(int), typeof(NumericUpDown), 0, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((NumericUpDown)b)._valor.Text = n.ToString());

        public int Minimum
        {
            get => (int)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public int Step
        {
            get => (int)GetValue(StepProperty);
            set => SetValue(StepProperty, value);
        }

        public int Value
        {
            get => (int)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        private readonly Label _valor;

        public NumericUpDown()
        {
            var menos = new Button { Text = "-" };
            // Steps down only when the whole step stays at or above Minimum. With Minimum 0 and
            // Step 2, a Value of 1 stays 1 rather than dropping to 0.
            menos.Clicked += (s, e) => { if (Value - Step >= Minimum) Value -= Step; };
            var mas = new Button { Text = "+" };
            mas.Clicked += (s, e) => Value += Step;

            _valor = new Label
            {
                Text = Value.ToString(),
                FontSize = 24,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center
            };

            Content = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { menos, _valor, mas }
            };
        }
    }
}
