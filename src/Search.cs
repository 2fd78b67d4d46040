/*
 * Describes one search by a display name and the two pieces of URL text that SearcherControl puts
 * before and after the URL-encoded query; with UrlPart1 "P1", UrlPart2 "P2" and query "a b" the
 * launched string is "P1a+bP2".
 */
using System.Xml.Serialization;

namespace Belravan.Dashboard.Searcher
{
    public class Search
    {
        private string name;
        private string urlPart1;
        private string urlPart2;

        /// <summary>
        /// Each constructor sets any part it is not given to an empty string, so parts left out add
        /// nothing to the URL.
        /// </summary>
        public Search()
        {
            this.name = string.Empty;
            this.urlPart1 = string.Empty;
            this.urlPart2 = string.Empty;
        }

        public Search(string name)
        {
            this.name = name;
            this.urlPart1 = string.Empty;
            this.urlPart2 = string.Empty;
        }

        public Search(string name, string urlPart1)
        {
            this.name = name;
            this.urlPart1 = urlPart1;
            this.urlPart2 = string.Empty;
        }

        public Search(string name, string urlPart1, string urlPart2)
        {
            this.name = name;
            this.urlPart1 = urlPart1;
            this.urlPart2 = urlPart2;
        }

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public string UrlPart1
        {
            get { return this.urlPart1; }
            set { this.urlPart1 = value; }
        }

        public string UrlPart2
        {
            get { return this.urlPart2; }
            set { this.urlPart2 = value; }
        }
    }
}
