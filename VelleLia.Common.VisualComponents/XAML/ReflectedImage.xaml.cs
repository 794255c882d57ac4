/*
 * Shows an image together with a reflection rectangle that is sized to the image and flipped
 * vertically by a scale transform centred on it. Source is a dependency property whose change
 * callback copies new values into the inner image, while the CLR property reads and writes that
 * image directly. The reflection is resized at construction and whenever the image changes size.
 * ReflectionGradient exposes the gradient brush defined in XAML.
 */
namespace VelleLia.Common.VisualComponents.XAML
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public partial class ReflectedImage : UserControl
    {
        /// <summary>
        /// The CLR Source wrapper bypasses SetValue, so only bindings and styles go through
        /// OnSourceChanged.
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(ImageSource), typeof(ReflectedImage),
            new FrameworkPropertyMetadata(OnSourceChanged));

        public ReflectedImage()
        {
            this.InitializeComponent();
            this.ResizeReflection();
        }

        public ImageSource Source
        {
            get
            {
                return this.imgImage.Source;
            }
            set
            {
                this.imgImage.Source = value;
            }
        }

        public Stretch Stretch
        {
            get
            {
                return this.imgImage.Stretch;
            }

            set
            {
                this.imgImage.Stretch = value;
            }
        }

        public LinearGradientBrush ReflectionGradient
        {
            get
            {
                return this.lgdReflectionGradient;
            }
        }

        private void imgImage_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.ResizeReflection();
        }

        /// <summary>
        /// With ScaleY at -1 and the centre at half the height, the rectangle mirrors about its
        /// horizontal midline. At construction the actual sizes are still 0 before layout, so the
        /// SizeChanged handler supplies the real size.
        /// </summary>
        private void ResizeReflection()
        {
            this.rectReflection.Width = this.imgImage.ActualWidth;
            this.rectReflection.Height = this.imgImage.ActualHeight;
            this.stReflection.CenterX = this.imgImage.ActualWidth / 2;
            this.stReflection.CenterY = this.imgImage.ActualHeight / 2;
            this.stReflection.ScaleX = 1;
            this.stReflection.ScaleY = -1;
        }

        private static void OnSourceChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var reflectedImage = obj as ReflectedImage;

            // Assigns only when the value differs, and casts e.NewValue to ImageSource.
            if (reflectedImage.imgImage.Source != e.NewValue)
            {
                reflectedImage.imgImage.Source = (ImageSource)e.NewValue;
            }
        }
    }
}
