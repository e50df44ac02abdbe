/*
 * Declares reading, timestamping and storing pictures for users and groups. Each read has three
 * overloads: natural size, optional width and height as nullable ints, or a System.Drawing Size.
 */
namespace SelleZo.Sequence.Runtime
{
    using SelleZo.Sequence.Obs;
    using System;
    using System.Drawing;

    public interface IObsPictureService
    {
        ObsImage GetUserPicture(int userId);

        ObsImage GetUserPicture(int userId, int? width, int? height);

        ObsImage GetUserPicture(int userId, Size size);

        /// <summary>
        /// Returns a DateTime for the last picture update.
        /// </summary>
        DateTime GetUserPictureUpdatedAt(int userId);

        void SetUserPicture(int userId, ObsImage image);

        void RemoveUserPicture(int userId);

        ObsImage GetGroupPicture(int groupId);

        ObsImage GetGroupPicture(int groupId, int? width, int? height);

        ObsImage GetGroupPicture(int groupId, Size size);

        DateTime GetGroupPictureUpdatedAt(int groupId);

        void SetGroupPicture(int userId, ObsImage image);
    }
}
