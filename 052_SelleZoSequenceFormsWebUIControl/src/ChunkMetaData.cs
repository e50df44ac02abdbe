/*
 * Chunk metadata for async uploads whose upload id must be Guid text. An id that does not parse is
 * replaced by GuidUtil.StringToGuid's result in "D" form (hyphenated hex digits), in both the
 * constructor and the UploadID setter. Parseable ids are kept exactly as given.
 */
using System;
using System.Web.UI;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.Utility;
using SelleZo.Rad.Web.UI.AsyncUpload;

namespace SelleZo.Sequence.Forms.Web.UI.Controls
{
    public class ChunkMetaData : global::SelleZo.Rad.Web.UI.ChunkMetaData
    {
        private string uploadID;

        public ChunkMetaData()
        {
        }

        public ChunkMetaData(int chunkIndex, int totalChunks, string guid)
        {
            Guid id = Guid.Empty;
            if (!GuidUtil.TryParse(guid, out id))
                guid = GuidUtil.StringToGuid(guid).ToString("D");
            this.uploadID = guid;
            ChunkIndex = chunkIndex;
            TotalChunks = totalChunks;
            // Only a total of 1 marks a single-chunk upload; 0 or more chunks give false.
            IsSingleChunkUpload = TotalChunks == 1;
        }

        /// <summary>
        /// Chains to the three-argument constructor for id and chunk handling, then also records
        /// the total file size.
        /// </summary>
        public ChunkMetaData(int chunkIndex, int totalChunks, int totalFileSize, string guid)
            : this(chunkIndex, totalChunks, guid)
        {
            this.TotalFileSize = totalFileSize;
        }

        public override string UploadID
        {
            get
            {
                return this.uploadID;
            }
            set
            {
                Guid id = Guid.Empty;
                if (!GuidUtil.TryParse(value, out id))
                    value = GuidUtil.StringToGuid(value).ToString("D");
                this.uploadID = value;
            }
        }
    }
}
