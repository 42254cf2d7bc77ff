/*
 * Derives layout direction and message box reading order from the current culture's text
 * direction. SetDefaultFlowDirection rewrites the FlowDirection default for all FrameworkElements
 * to match the culture while keeping Images left-to-right, so elements created afterwards inherit
 * the culture direction without setting it. It copies the existing metadata flags and callbacks so
 * the property keeps its other behaviour.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace AccessibleUIFramework.Helpers
{
   /// <summary>
   /// Combined <see cref="CultureInfo"/> and <see cref="FlowDirection"/>
   /// </summary>  
   public static class FlowDirectionHelper
   {
      /// <summary>
      /// Read again from the current culture on every access, so it follows culture changes.
      /// </summary>
      public static FlowDirection FlowDirection =>
         CultureInfo.CurrentCulture.TextInfo.IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;

      /// <summary>
      /// Passed to MessageBox.Show so right-to-left cultures get right-to-left reading order.
      /// </summary>
      public static MessageBoxOptions MessageBoxFlowDirectionOption
      {
         get
         {
            if (!CultureInfo.CurrentCulture.TextInfo.IsRightToLeft)
            {
               return MessageBoxOptions.None;
            }
            return MessageBoxOptions.RtlReading;
         }
      }

      /// <summary>
      /// Does nothing when the default metadata is not FrameworkPropertyMetadata; WPF allows
      /// OverrideMetadata only once per property and type, so a second call throws.
      /// </summary>
      public static void SetDefaultFlowDirection()
      {
         if (FrameworkElement.FlowDirectionProperty.DefaultMetadata is FrameworkPropertyMetadata metaData)
         {
            // AffectsRender, AffectsMeasure and Inherits are always set; the checks below add any
            // further flags the existing metadata carries.
            FrameworkPropertyMetadataOptions options =
               FrameworkPropertyMetadataOptions.AffectsRender |
               FrameworkPropertyMetadataOptions.AffectsMeasure |
               FrameworkPropertyMetadataOptions.Inherits;

            if (metaData.AffectsMeasure)
            {
               options |= FrameworkPropertyMetadataOptions.AffectsMeasure;
            }
            if (metaData.AffectsArrange)
            {
               options |= FrameworkPropertyMetadataOptions.AffectsArrange;
            }
            if (metaData.AffectsParentMeasure)
            {
               options |= FrameworkPropertyMetadataOptions.AffectsParentMeasure;
            }
            if (metaData.AffectsParentArrange)
            {
               options |= FrameworkPropertyMetadataOptions.AffectsParentArrange;
            }
            if (metaData.AffectsRender)
            {
               options |= FrameworkPropertyMetadataOptions.AffectsRender;
            }
            if (metaData.Inherits)
            {
               options |= FrameworkPropertyMetadataOptions.Inherits;
            }
            if (metaData.OverridesInheritanceBehavior)
            {
               options |= FrameworkPropertyMetadataOptions.OverridesInheritanceBehavior;
            }
            if (metaData.IsNotDataBindable)
            {
               options |= FrameworkPropertyMetadataOptions.NotDataBindable;
            }
            if (metaData.BindsTwoWayByDefault)
            {
               options |= FrameworkPropertyMetadataOptions.BindsTwoWayByDefault;
            }
            if (metaData.Journal)
            {
               options |= FrameworkPropertyMetadataOptions.Journal;
            }
            if (metaData.SubPropertiesDoNotAffectRender)
            {
               options |= FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender;
            }

            // Callbacks, animation and update-trigger settings are copied unchanged; only the
            // default value becomes the culture direction.
            FrameworkElement.FlowDirectionProperty.OverrideMetadata(
                   typeof(FrameworkElement),
                  new FrameworkPropertyMetadata(FlowDirection, options, metaData.PropertyChangedCallback, metaData.CoerceValueCallback, metaData.IsAnimationProhibited, metaData.DefaultUpdateSourceTrigger));

            // Images keep LeftToRight as their default so their content is not mirrored in
            // right-to-left layouts.
            FrameworkElement.FlowDirectionProperty.OverrideMetadata(
               typeof(Image),
                 new FrameworkPropertyMetadata(FlowDirection.LeftToRight, options, metaData.PropertyChangedCallback, metaData.CoerceValueCallback, metaData.IsAnimationProhibited, metaData.DefaultUpdateSourceTrigger));

         }
      }
   }
}
