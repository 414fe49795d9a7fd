/*
 * Holds plain data with no behavior: one struct groups a server's IP address, port and string
 * credential fields, and the other holds an article's text fields and publication date.
 */
#region Using

using App.Menus;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Web.Services;
using System.Windows.Forms;

#endregion

namespace App.Menus {
    internal struct ServerEndpoint {
        internal System.Net.IPAddress Address;
        internal int Port;
        internal string Key;
        internal string Secret;
        internal string Owner;
        internal string Tag;
    }

    internal struct ArticleInfo {
        public string Title;
        public string Author;
        public string Publisher;
        public string Category;
        public string Summary;
        /// <summary>
        /// Equals DateTime.MinValue when the struct is default-constructed.
        /// </summary>
        public System.DateTime Published;
        public string Link;
    }
}
