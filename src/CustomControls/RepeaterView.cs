using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace RallaTec.CustomControls
{
    /// <summary>
    /// Stacks one view per item of ItemsSource, made from ItemTemplate, with the item as the
    /// view's BindingContext. The pages' templates return a ViewCell, so its View is what is
    /// shown. The rows follow a collection that raises CollectionChanged, and a replaced
    /// ItemsSource rebuilds them all.
    /// </summary>
    public class RepeaterView : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RepeaterView), null, propertyChanged: OnItemsSourceChanged);

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(RepeaterView), null, propertyChanged: OnItemTemplateChanged);

        public RepeaterView()
        {
            Spacing = 0;
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var repeater = (RepeaterView)bindable;

            // Only the current collection is followed, so a list the view model has replaced no
            // longer changes the rows.
            if (oldValue is INotifyCollectionChanged oldCollection)
            {
                oldCollection.CollectionChanged -= repeater.OnCollectionChanged;
            }
            if (newValue is INotifyCollectionChanged newCollection)
            {
                newCollection.CollectionChanged += repeater.OnCollectionChanged;
            }

            repeater.Populate();
        }

        static void OnItemTemplateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((RepeaterView)bindable).Populate();
        }

        /// <summary>
        /// A single add or remove changes only its own rows, so rows typed into elsewhere keep
        /// their state; any other change rebuilds every row.
        /// </summary>
        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (ItemTemplate == null)
            {
                return;
            }

            if (e.Action == NotifyCollectionChangedAction.Add && e.NewStartingIndex >= 0)
            {
                int index = e.NewStartingIndex;
                foreach (var item in e.NewItems)
                {
                    Children.Insert(index++, CreateItemView(item));
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove && e.OldStartingIndex >= 0)
            {
                for (int i = 0; i < e.OldItems.Count; i++)
                {
                    Children.RemoveAt(e.OldStartingIndex);
                }
            }
            else
            {
                Populate();
            }
        }

        void Populate()
        {
            Children.Clear();

            if (ItemsSource == null || ItemTemplate == null)
            {
                return;
            }

            foreach (var item in ItemsSource)
            {
                Children.Add(CreateItemView(item));
            }
        }

        /// <summary>
        /// The item is set as the row's own BindingContext, so it is kept when the row is added
        /// here instead of the page's view model being inherited.
        /// </summary>
        View CreateItemView(object item)
        {
            var content = ItemTemplate.CreateContent();
            var view = content is ViewCell cell ? cell.View : (View)content;
            view.BindingContext = item;
            return view;
        }
    }
}
