/*
 * Tints whatever it is applied to by running a pixel shader loaded from the relative path
 * /Effects/TintShaderEffect.ps, with the element's rendering as sampler 0 and the Tint color as
 * shader constant 0.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace RacingControl.Desktop.Effects
{
    internal class TintShaderEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty = RegisterPixelShaderSamplerProperty("Input", typeof(TintShaderEffect), 0);

        public static readonly DependencyProperty TintProperty = DependencyProperty.Register("Tint", typeof(Color), typeof(TintShaderEffect), new UIPropertyMetadata(Colors.White, PixelShaderConstantCallback(0)));

        public Brush Input
        {
            get
            {
                return ((Brush)(GetValue(InputProperty)));
            }

            set
            {
                SetValue(InputProperty, value);
            }
        }

        public Color Tint
        {
            get
            {
                return ((Color)(GetValue(TintProperty)));
            }

            set
            {
                SetValue(TintProperty, value);
            }
        }

        public TintShaderEffect()
        {
            try
            {
                PixelShader = new PixelShader { UriSource = new Uri("/Effects/TintShaderEffect.ps", UriKind.Relative) };

            }
            catch
            {
                // If building the shader from the URI throws, an empty PixelShader is used
                // instead, so the effect can still be constructed.
                PixelShader = new PixelShader();
            }

            // Pushes the current values, including the white default tint, to the shader once,
            // since the property callbacks fire only on later changes.
            UpdateShaderValue(InputProperty);
            UpdateShaderValue(TintProperty);
        }
    }
}
