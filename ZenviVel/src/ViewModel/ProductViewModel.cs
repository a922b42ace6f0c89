/*
 * Exposes one product record to a list view as a model-serial label, an image and a register
 * command. The command is enabled only for a logged-in user whose product is not yet registered.
 * Running it asks for confirmation in a modal dialog, then awaits the registration helper with the
 * configured customer ID and passes the integer result to the optional callback. IsRegister and
 * IsLogin are plain properties that raise no change notifications.
 */
using ZenviVel.Commands;
using ZenviVel.Language;
using ZenviVel.MessageBroker;
using ZenviVel.Models;
using ZenviVel.Dialogs;
using ZenviVel.UserCenter;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using ZenviVel.Utilities;

namespace ZenviVel.ViewModel
{
    public class ProductViewModel
    {
        private ICommand _registerCommand;
        public Products Product { get; private set; }
        public IProductRegister ProductRegisterCallback { get; set; }
        /// <summary>
        /// Example: model "A1" with serial "42" gives "A1-42"; a null Product gives "-".
        /// </summary>
        public string ProductDescriptiion { get => $"{Product?.model}-{Product?.serial_no}"; }
        public bool IsRegister { get; set; } = false;

        public bool IsLogin { get; set; } = false;
        private IProArtMessageCenter _messageCenter;
        public ProductViewModel(Products product, IProArtMessageCenter messageCenter)
        {
            Product = product;
            _messageCenter = messageCenter;
        }

        public async void RegisterProduct()
        {
            // A null or empty serial number returns before any dialog appears.
            if (string.IsNullOrEmpty(Product.serial_no))
                return;
            MessageDialog dialog = new MessageDialog(false, _messageCenter)
            {
                Title = Resource.string_notice,
                Message = Resource.string_reg_product_message,
                ButtonType = MessageBoxButton.YesNo,
                PositiveText = Resource.string_yes,
                NegativeText = Resource.string_no,
                Owner = System.Windows.Application.Current.MainWindow
            };
            dialog.ShowDialog();

            // Registration is awaited only after a Yes; any other dialog result ends the method
            // without calling the helper or the callback.
            if (dialog.DialogResult == true)
            {
                int result = await ProductRegisterHelper.RegisterProduct(AppConfigHelper.CusID, Product.serial_no);
                if (ProductRegisterCallback != null)
                {
                    ProductRegisterCallback.RegisterProductResult(result);
                }
            }
        }

        public ICommand RegisterProductCommand
        {
            get
            {
                return _registerCommand
                       ?? (_registerCommand = new RelayCommand(
                           () => { RegisterProduct(); },
                           () => CanRegisterProduct));
            }
        }

        public bool CanRegisterProduct => !IsRegister && IsLogin;

        /// <summary>
        /// A new BitmapImage is built on every read. A null or relative image path makes the Uri
        /// constructor throw, and any exception in this block switches to a fixed remote fallback
        /// image.
        /// </summary>
        public BitmapImage ProductImageSource
        {
            get
            {
                try
                {
                    BitmapImage imgSource = new BitmapImage();

                    imgSource.BeginInit();

                    imgSource.UriSource = new Uri(Product?.ProductImgFilePath, UriKind.Absolute);

                    imgSource.EndInit();

                    return imgSource;
                }
                catch (Exception)
                {
                    BitmapImage imgSource = new BitmapImage();

                    imgSource.BeginInit();

                    imgSource.UriSource = new Uri("https://images.example/gain/a8474d45-4dd5-41af-a6bc-b7ea6e155cbb/w185", UriKind.Absolute);

                    imgSource.EndInit();

                    return imgSource;
                }
            }
        }
    }
}
