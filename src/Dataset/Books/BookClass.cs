/*
 * Declares a plain data holder for book records, with one public ArrayList per field and no
 * behaviour of its own.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using LitJson;
using UnityEngine.UI;
using UnityEngine.Events;
using OracleMain;
using OracleUtility;

namespace Dataset.Books
{
    public class BookClass 
    {
        /// <summary>
        /// Each list stays null until something assigns it, since the class has no constructor or
        /// initializers.
        /// </summary>
        public ArrayList book_title;
        public ArrayList book_author;
        public ArrayList book_rating;
        public ArrayList book_image;
        public ArrayList book_description;
        public ArrayList book_url;
    }
}
