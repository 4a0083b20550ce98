/*
 * Holds one document's title, source path, raw and content byte arrays, and two string lists, each
 * behind an unchecked getter and setter pair. Setters store the reference passed in and getters
 * return it, so arrays and lists are shared with callers, and a field never set reads as null.
 */
using System.Collections.Generic;

namespace DocumentModels
{
    internal class DocumentRecord
    {
        /// <summary>
        /// rawData and contentBytes are separate arrays; nothing here derives one from the other,
        /// so each must be set on its own.
        /// </summary>
        private byte[] rawData;

        private byte[] contentBytes;

        /// <summary>
        /// Stays null until SetEntries is called; GetEntries does not create an empty list.
        /// </summary>
        private List<string> entries = null;

        private List<string> tags = null;

        private string title = null;

        private string sourcePath = null;

        public DocumentRecord()
        {
        }

        public string GetTitle()
        {
            string o = this.title;
            return o;
        }

        public void SetTitle(string o)
        {
            this.title = o;
        }

        public byte[] GetContentBytes()
        {
            byte[] o = this.contentBytes;
            return o;
        }

        public void SetContentBytes(byte[] o)
        {
            this.contentBytes = o;
        }

        public List<string> GetEntries()
        {
            List<string> o = this.entries;
            return o;
        }

        public void SetEntries(List<string> o)
        {
            this.entries = o;
        }

        public List<string> GetTags()
        {
            List<string> o = this.tags;
            return o;
        }

        public void SetTags(List<string> o)
        {
            this.tags = o;
        }

        public string GetSourcePath()
        {
            string o = this.sourcePath;
            return o;
        }

        public void SetSourcePath(string o)
        {
            this.sourcePath = o;
        }

        public byte[] GetRawData()
        {
            byte[] o = this.rawData;
            return o;
        }

        public void SetRawData(byte[] o)
        {
            this.rawData = o;
        }
    }
}
