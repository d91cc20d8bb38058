/*
 * Attached property that links a view model's InteractionRequest<Notification> to the window
 * holding the element. Setting Source subscribes a single handler per element, kept in the private
 * Handler property, to the request's Raised event, and unsubscribes it from the previous request,
 * so rebinding never leaves two subscriptions. When a request is raised, Execute finds the window
 * and acts on Method.
 */
using SyreBex.Common.Mvvm;
using SyreBex.Interface;
using System;
using System.Windows;

namespace SyreBex.Controls
{
    /// <summary>
    /// 把视图模型的交互请求接到所在的窗口上，XAML 中写 WindowRequest.Source="{Binding ClosedRequest}"。
    /// Method "Closed" or "Close" closes the window (through IClosed.ClosedWindow when the window keeps
    /// that contract); "RequestResult" hands the first parameter to IRequestResult.Result.
    /// </summary>
    public static class WindowRequest
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.RegisterAttached(
            "Source", typeof(InteractionRequest<Notification>), typeof(WindowRequest), new PropertyMetadata(null, OnSourceChanged));

        private static readonly DependencyProperty HandlerProperty = DependencyProperty.RegisterAttached(
            "Handler", typeof(EventHandler<Notification>), typeof(WindowRequest));

        public static InteractionRequest<Notification> GetSource(DependencyObject element)
        {
            return (InteractionRequest<Notification>)element.GetValue(SourceProperty);
        }

        public static void SetSource(DependencyObject element, InteractionRequest<Notification> value)
        {
            element.SetValue(SourceProperty, value);
        }

        private static void OnSourceChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            // Reusing the stored handler lets the -= below remove exactly the delegate that an
            // earlier += added.
            var handler = (EventHandler<Notification>)element.GetValue(HandlerProperty);
            if (handler == null)
            {
                // The closure captures the element, so the window is looked up each time a request
                // arrives rather than when Source is set.
                handler = (s, notification) => Execute(element, notification);
                element.SetValue(HandlerProperty, handler);
            }
            var oldRequest = e.OldValue as InteractionRequest<Notification>;
            if (oldRequest != null)
            {
                oldRequest.Raised -= handler;
            }
            var newRequest = e.NewValue as InteractionRequest<Notification>;
            if (newRequest != null)
            {
                newRequest.Raised += handler;
            }
        }

        private static void Execute(DependencyObject element, Notification notification)
        {
            // Works with Source set on the window itself or on any element inside it. An element
            // not yet in a window gives null, and the request is dropped.
            Window window = element as Window ?? Window.GetWindow(element);
            if (window == null)
            {
                return;
            }
            // Any other method name, such as "Refresh", falls through with no action.
            switch (notification.Method)
            {
                case "Closed":
                case "Close":
                    // IClosed lets the window run its own closing path instead of a plain Close.
                    if (window is IClosed)
                    {
                        ((IClosed)window).ClosedWindow();
                    }
                    else
                    {
                        window.Close();
                    }
                    break;
                // Only the first parameter is passed, so Parameter must hold at least one item or
                // the index throws. A window without IRequestResult ignores the request.
                case "RequestResult":
                    (window as IRequestResult)?.Result(notification.Parameter[0]);
                    break;
            }
        }
    }
}
