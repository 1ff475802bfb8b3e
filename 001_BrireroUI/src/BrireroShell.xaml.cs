/*
 * Hosts the app frame: two navigation lists whose selected NavItem page fills the detail area, an
 * overlay dialog answered through a task, and fading toast cards. On Loaded a shell becomes the
 * static Active instance that the dialog and toast helpers use. It also subscribes to language
 * changes and relabels nav items from their resource keys. Selecting in one list clears the other,
 * so only one item is selected at a time. Dialog state is a single pending task source that
 * CloseDialog completes.
 */
using System;
using System.Collections;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace Brirero.UI
{
    public partial class BrireroShell : UserControl
    {
        /// <summary>
        /// Holds only the latest dialog; a second ShowDialogAsync completes the earlier task as a
        /// cancel before replacing it.
        /// </summary>
        private TaskCompletionSource<bool>? _dialogTcs;

        /// <summary>
        /// Entries that are not NavItem are skipped both when labels refresh and when a selection
        /// changes.
        /// </summary>
        public static readonly DependencyProperty MainItemsProperty =
            DependencyProperty.Register(nameof(MainItems), typeof(IEnumerable), typeof(BrireroShell));

        public static readonly DependencyProperty BottomItemsProperty =
            DependencyProperty.Register(nameof(BottomItems), typeof(IEnumerable), typeof(BrireroShell));

        /// <summary>
        /// Defaults to true, and MenuToggle_Click flips it.
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty =
            DependencyProperty.Register(nameof(IsExpanded), typeof(bool), typeof(BrireroShell),
                new PropertyMetadata(true));

        /// <summary>
        /// Defaults to true. The callback maps true to an automatic vertical scrollbar and false to
        /// a disabled one.
        /// </summary>
        public static readonly DependencyProperty ScrollContentProperty =
            DependencyProperty.Register(nameof(ScrollContent), typeof(bool), typeof(BrireroShell),
                new PropertyMetadata(true, OnScrollContentChanged));

        private static void OnScrollContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The null check skips changes that arrive before InitializeComponent has assigned
            // ContentScroll.
            if (d is BrireroShell s && s.ContentScroll != null)
                s.ContentScroll.VerticalScrollBarVisibility = (bool)e.NewValue
                    ? ScrollBarVisibility.Auto
                    : ScrollBarVisibility.Disabled;
        }

        public static readonly DependencyProperty ShowLanguageToggleProperty =
            DependencyProperty.Register(nameof(ShowLanguageToggle), typeof(bool), typeof(BrireroShell),
                new PropertyMetadata(false));

        /// <summary>
        /// Set on Loaded and cleared on Unloaded, so after several shells load it names the last
        /// one, or none once that one unloads.
        /// </summary>
        internal static BrireroShell? Active { get; private set; }

        public BrireroShell()
        {
            InitializeComponent();
            Loaded += (_, _) =>
            {
                Active = this;
                // Subscribed on Loaded and removed on Unloaded, so a shell loaded again keeps
                // receiving language changes.
                BrireroLocalization.LanguageChanged += OnLanguageChanged;
                // Selecting index 0 raises MainNav_SelectionChanged, which shows that item's page.
                // An empty list leaves the detail area unchanged.
                if (MainNav.Items.Count > 0)
                    MainNav.SelectedIndex = 0;
                // Refreshing here as well catches language changes made while this shell was
                // unsubscribed.
                RefreshNavLabels();
                UpdateLangButtons();
            };
            Unloaded += (_, _) =>
            {
                BrireroLocalization.LanguageChanged -= OnLanguageChanged;
                // The equality check keeps a later-loaded shell active when an earlier one
                // unloads.
                if (Active == this) Active = null;
            };
        }

        public Task<bool> ShowDialogAsync(string title, string message,
            string confirmText = "OK", string? cancelText = "Cancelar")
        {
            // The shell has one set of overlay elements that every dialog reuses. A null or empty
            // cancelText gives a single-button dialog.
            DialogTitle.Text = title;
            DialogMessage.Text = message;
            DialogConfirm.Content = confirmText;
            if (string.IsNullOrEmpty(cancelText))
            {
                DialogCancel.Visibility = Visibility.Collapsed;
            }
            else
            {
                DialogCancel.Visibility = Visibility.Visible;
                DialogCancel.Content = cancelText;
            }
            DialogHost.Visibility = Visibility.Visible;
            // The task is created after the host is shown; it completes through CloseDialog, or as
            // a cancel when a later dialog replaces it.
            _dialogTcs?.TrySetResult(false);
            _dialogTcs = new TaskCompletionSource<bool>();
            return _dialogTcs.Task;
        }

        private void CloseDialog(bool result)
        {
            // Nulling the source after completing it means a second click finds no pending task,
            // so each dialog resolves once.
            DialogHost.Visibility = Visibility.Collapsed;
            _dialogTcs?.TrySetResult(result);
            _dialogTcs = null;
        }

        private void DialogConfirm_Click(object sender, RoutedEventArgs e) => CloseDialog(true);
        private void DialogCancel_Click(object sender, RoutedEventArgs e) => CloseDialog(false);
        /// <summary>
        /// A click on the dimmed backdrop counts as cancel.
        /// </summary>
        private void DialogDim_Click(object sender, MouseButtonEventArgs e) => CloseDialog(false);

        public IEnumerable? MainItems
        {
            get => (IEnumerable?)GetValue(MainItemsProperty);
            set => SetValue(MainItemsProperty, value);
        }

        public IEnumerable? BottomItems
        {
            get => (IEnumerable?)GetValue(BottomItemsProperty);
            set => SetValue(BottomItemsProperty, value);
        }

        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        public bool ScrollContent
        {
            get => (bool)GetValue(ScrollContentProperty);
            set => SetValue(ScrollContentProperty, value);
        }

        public bool ShowLanguageToggle
        {
            get => (bool)GetValue(ShowLanguageToggleProperty);
            set => SetValue(ShowLanguageToggleProperty, value);
        }

        private void LangEn_Click(object sender, RoutedEventArgs e) => BrireroLocalization.Apply(AppLanguage.English);

        private void LangPt_Click(object sender, RoutedEventArgs e) => BrireroLocalization.Apply(AppLanguage.Portuguese);

        private void LangGlobe_Click(object sender, RoutedEventArgs e) => BrireroLocalization.Toggle();

        private void OnLanguageChanged(object? sender, EventArgs e)
        {
            RefreshNavLabels();
            UpdateLangButtons();
        }

        private void RefreshNavLabels()
        {
            RefreshLabels(MainItems);
            RefreshLabels(BottomItems);
        }

        private static void RefreshLabels(IEnumerable? items)
        {
            // Only NavItems with a non-empty LabelKey are relabelled. An unresolved key becomes
            // the label text itself, through Get's fallback.
            if (items is null) return;
            foreach (var o in items)
                if (o is NavItem nav && !string.IsNullOrEmpty(nav.LabelKey))
                    nav.Label = BrireroLocalization.Get(nav.LabelKey);
        }

        private void UpdateLangButtons()
        {
            if (LangEn is null || LangPt is null) return;
            // The two buttons swap one accent/muted pair. With English active, LangEn gets the
            // accent brush and SemiBold and LangPt gets the muted brush and Normal. Portuguese
            // reverses this.
            bool isEn = BrireroLocalization.Current == AppLanguage.English;
            // A missing brush key yields null here rather than an exception.
            var accent = TryFindResource("BrireroAccentBrush") as Brush;
            var muted = TryFindResource("BrireroTextMutedBrush") as Brush;
            LangEn.Foreground = isEn ? accent : muted;
            LangEn.FontWeight = isEn ? FontWeights.SemiBold : FontWeights.Normal;
            LangPt.Foreground = isEn ? muted : accent;
            LangPt.FontWeight = isEn ? FontWeights.Normal : FontWeights.SemiBold;
        }

        public void SelectMain(int index)
        {
            // Out-of-range indexes do nothing. Clearing the bottom list raises its handler with no
            // selected item, which is ignored. Setting the main index then shows the page through
            // MainNav_SelectionChanged.
            if (index >= 0 && index < MainNav.Items.Count)
            {
                BottomNav.SelectedItem = null;
                MainNav.SelectedIndex = index;
            }
        }

        private void MenuToggle_Click(object sender, RoutedEventArgs e)
        {
            IsExpanded = !IsExpanded;
        }

        private void MainNav_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the other list raises its SelectionChanged with a null SelectedItem, which
            // this pattern check ignores, so the two handlers don't keep triggering each other.
            if (MainNav.SelectedItem is NavItem item)
            {
                BottomNav.SelectedItem = null;
                Detail.Content = item.Page;
            }
        }

        private void BottomNav_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Mirrors the main list: null selections caused by clearing are ignored.
            if (BottomNav.SelectedItem is NavItem item)
            {
                MainNav.SelectedItem = null;
                Detail.Content = item.Page;
            }
        }

        public void ShowToast(string message, BrireroToastType type = BrireroToastType.Info, int durationMs = 3000)
        {
            // Success and Error use fixed brushes. Info and any other value use the accent brush,
            // looked up when the toast is shown.
            var (iconGlyph, iconBrush) = type switch
            {
                BrireroToastType.Success => ("\uE73E", new SolidColorBrush(Color.FromRgb(0x3F, 0xB9, 0x50))),
                BrireroToastType.Error => ("\uE7BA", new SolidColorBrush(Color.FromRgb(0xF8, 0x51, 0x49))),
                _ => ("\uE946", (Brush)FindResource("BrireroAccentBrush"))
            };

            var icon = new TextBlock
            {
                Text = iconGlyph,
                FontFamily = new FontFamily("Segoe Fluent Icons"),
                FontSize = 16,
                Foreground = iconBrush,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 0, 10, 0)
            };
            // FindResource throws if these font resources are missing, unlike the TryFindResource
            // calls used for the language buttons.
            var text = new TextBlock
            {
                Text = message,
                TextWrapping = TextWrapping.Wrap,
                VerticalAlignment = VerticalAlignment.Center,
                FontFamily = (FontFamily)FindResource("BrireroFontUi"),
                FontSize = (double)FindResource("BrireroFontBody")
            };
            // A resource reference, unlike the one-time lookups above, keeps the text colour
            // following a theme switch while the toast is on screen.
            text.SetResourceReference(TextBlock.ForegroundProperty, "BrireroTextPrimaryBrush");

            var content = new StackPanel { Orientation = Orientation.Horizontal };
            content.Children.Add(icon);
            content.Children.Add(text);

            // Opacity starts at 0 so the card stays invisible until the 180 ms fade-in runs.
            var card = new Border
            {
                Style = (Style)FindResource("BrireroToastCard"),
                Child = content,
                Opacity = 0
            };

            // Every toast is a new child, so several can show at once.
            ToastHost.Children.Add(card);
            card.BeginAnimation(OpacityProperty,
                new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(180)));

            // Each toast gets its own timer, which stops itself on the first tick so it fires
            // once. After durationMs (3000 by default) a 250 ms fade-out starts.
            var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(durationMs) };
            timer.Tick += (_, _) =>
            {
                timer.Stop();
                var fadeOut = new DoubleAnimation(1, 0, TimeSpan.FromMilliseconds(250));
                // The card is removed only once the fade completes, so it never vanishes abruptly.
                fadeOut.Completed += (_, _) => ToastHost.Children.Remove(card);
                card.BeginAnimation(OpacityProperty, fadeOut);
            };
            timer.Start();
        }
    }
}
