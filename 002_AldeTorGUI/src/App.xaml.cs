/*
 * Adds extra color themes to the ControlzEx theme manager when the application starts. The startup
 * override runs the base startup, then adds three themes built by hand and two themes generated at
 * runtime from red. Each hand-built theme pairs a base scheme with a color scheme name, an accent
 * color and a showcase brush. Nothing here switches the active theme; the themes are only added to
 * the manager.
 */
namespace AldeTor_GUI
{  

    public partial class App
    {
        protected override void OnStartup(System.Windows.StartupEventArgs e)
        {
            base.OnStartup(e);

            // First add any custom accent and theme colors
            var accentColor = System.Windows.Media.Color.FromRgb(255, 00, 255);
            // Dark base with a magenta accent (255, 0, 255), while the showcase brush is opaque
            // white.
            ControlzEx.Theming.ThemeManager.Current.AddTheme(
                new ControlzEx.Theming.Theme(
                    name: "CustomDarkRed",
                    displayName: "CustomDarkRed",
                    baseColorScheme: "Dark",
                    colorScheme: "Red",
                    primaryAccentColor: accentColor,
                    showcaseBrush: new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 255, 255)),
                    isRuntimeGenerated: true,
                    isHighContrast: false));

            // Light counterpart, using dark red for both the accent and the showcase brush.
            ControlzEx.Theming.ThemeManager.Current.AddTheme(
                new ControlzEx.Theming.Theme(
                    name: "CustomLightRed",
                    displayName: "CustomLightRed",
                    baseColorScheme: "Light",
                    colorScheme: "Red",
                    primaryAccentColor: System.Windows.Media.Colors.DarkRed,
                    showcaseBrush: System.Windows.Media.Brushes.DarkRed,
                    isRuntimeGenerated: true,
                    isHighContrast: false));

            // One slate color (40, 50, 60) serves as both the accent and the showcase brush, with
            // its own color scheme name.
            ControlzEx.Theming.ThemeManager.Current.AddTheme(
                new ControlzEx.Theming.Theme(
                    name: "PELREDEX",
                    displayName: "PELREDEX",
                    baseColorScheme: "Dark",
                    colorScheme: "PELREDEX",
                    primaryAccentColor: System.Windows.Media.Color.FromRgb(40, 50, 60),
                    showcaseBrush: new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(40, 50, 60)),
                    isRuntimeGenerated: true,
                    isHighContrast: false));

            // add both theme options with one method
            ControlzEx.Theming.ThemeManager.Current.AddTheme(
                ControlzEx.Theming.RuntimeThemeGenerator.Current.GenerateRuntimeTheme("Dark", System.Windows.Media.Colors.Red));
            // No theme name is passed here; the generator builds the theme from the base scheme
            // and the color.
            ControlzEx.Theming.ThemeManager.Current.AddTheme(
                ControlzEx.Theming.RuntimeThemeGenerator.Current.GenerateRuntimeTheme("Light", System.Windows.Media.Colors.Red));
            
        }
    }
}
