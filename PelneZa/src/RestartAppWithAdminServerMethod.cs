/*
 * Request for the server method named RestartAppWithAdmin, carrying a product line. The
 * constructor throws ArgumentNullException for a null product, so Product always starts set.
 */
using H.IpcGenerators;
using PelneZaContracts.DataType;
using System;

namespace PelneZa
{
    public class RestartAppWithAdminServerMethod : RunMethodRequest
    {
        public RestartAppWithAdminServerMethod(ProductLine? product)
        {
            Name = "RestartAppWithAdmin";
            Product = product ?? throw new ArgumentNullException(nameof(product));
        }

        /// <summary>
        /// No further explanation needed.
        /// </summary>
        public ProductLine? Product { get; set; }
    }
}
