// Stand-in for Microsoft.Xaml.Behaviors.Wpf (not served here): Behavior<T> and the attached
// Interaction.Behaviors collection. The collection is a Freezable held in a dependency property
// of the element, so the behaviors' bindings see the element's DataContext.
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/xaml/behaviors", "Microsoft.Xaml.Behaviors")]

namespace Microsoft.Xaml.Behaviors
{
    public abstract class Behavior : Freezable
    {
        internal abstract void Attach(DependencyObject dependencyObject);

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        public T AssociatedObject { get; private set; }

        internal override void Attach(DependencyObject dependencyObject)
        {
            this.AssociatedObject = (T)dependencyObject;
            OnAttached();
        }

        protected virtual void OnAttached()
        {
        }
    }

    public static class Interaction
    {
        // Registered under another name than Behaviors, so that XAML fills the collection that
        // GetBehaviors hands out instead of setting the property itself.
        private static readonly DependencyProperty BehaviorCollectionProperty =
                DependencyProperty.RegisterAttached("BehaviorCollection", typeof(FreezableCollection<Behavior>),
                typeof(Interaction));

        public static FreezableCollection<Behavior> GetBehaviors(DependencyObject obj)
        {
            var behaviors = (FreezableCollection<Behavior>)obj.GetValue(BehaviorCollectionProperty);
            if (behaviors == null)
            {
                behaviors = new FreezableCollection<Behavior>();
                ((INotifyCollectionChanged)behaviors).CollectionChanged += (sender, e) =>
                {
                    foreach (Behavior behavior in e.NewItems ?? Array.Empty<Behavior>())
                        behavior.Attach(obj);
                };
                obj.SetValue(BehaviorCollectionProperty, behaviors);
            }
            return behaviors;
        }
    }
}
