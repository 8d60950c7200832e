/*
 * Supplies the icons for conference and group chat avatars and for member state toggles (mute,
 * deaf, lock, video, online status). Each method builds a new BitmapImage from a pack URI that
 * points at an image compiled into the application's resources, so callers get a separate instance
 * on every call and no file on disk is read. Paired methods return the selected image for the
 * active state and the normal image for the inactive one.
 */
using EvsaNia.Utils;
using System;
using System.Windows.Media.Imaging;

namespace EvsaNia.Conference
{
    class ConferenceUtils
    {
        public static BitmapImage getConferenceHeadImage()
        {
            BitmapImage bitmapImage = new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_default_conference.png", UriKind.Absolute));
            return bitmapImage;
        }

        public static BitmapImage getGroupChatHeadImage()
        {
            BitmapImage bitmapImage = new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_default_group_chat.png", UriKind.Absolute));
            return bitmapImage;
        }

        /// <summary>
        /// Muted state uses the selected icon; getConferenceMemberUnMuteImage returns the normal
        /// one.
        /// </summary>
        public static BitmapImage getConferenceMemberMuteImage()
        {
            BitmapImage bitmapImage = new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_conference_member_mute_selected.png", UriKind.Absolute));
            return bitmapImage;
        }

        public static BitmapImage getConferenceMemberUnMuteImage()
        {
            BitmapImage bitmapImage = new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_conference_member_mute_nor.png", UriKind.Absolute));
            return bitmapImage;
        }

        /// <summary>
        /// Deaf and lock follow the same pairing as mute: selected icon when on, normal icon from
        /// the Un method when off.
        /// </summary>
        public static BitmapImage getConferenceDeafImage()
        {
            BitmapImage bitmapImage = new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_conference_member_deaf_selected.png", UriKind.Absolute));
            return bitmapImage;
        }

        public static BitmapImage getConferenceUnDeafImage()
        {
            BitmapImage bitmapImage = new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_conference_member_deaf_nor.png", UriKind.Absolute));
            return bitmapImage;
        }

        public static BitmapImage getConferenceLockImage()
        {
            BitmapImage bitmapImage = new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_conference_member_lock_selected.png", UriKind.Absolute));
            return bitmapImage;
        }

        public static BitmapImage getConferenceUnLockImage()
        {
            BitmapImage bitmapImage = new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_conference_member_lock_nor.png", UriKind.Absolute));
            return bitmapImage;
        }

        /// <summary>
        /// Status 0 gives the offline icon, 1 and 2 both give the online icon, and any other value
        /// returns null, so callers must handle a null image.
        /// </summary>
        public static BitmapImage getConfMemberStatusImage(int status)
        {
            BitmapImage bitmapImage = null;

            if (status == 0)
            {
                bitmapImage = new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_conference_member_offline.png", UriKind.Absolute));
            }
            else if (status == 2)
            {
                bitmapImage = new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_conference_member_online.png", UriKind.Absolute));
            }
            else if (status == 1)
            {
                bitmapImage = new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_conference_member_online.png", UriKind.Absolute));
            }

            return bitmapImage;
        }

        /// <summary>
        /// Video on uses the pressed icon; getConferenceMemberUnVideoImage returns the normal one.
        /// </summary>
        public static BitmapImage getConferenceMemberVideoImage()
        {
            BitmapImage bitmapImage = new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_conference_member_video_pressed.png", UriKind.Absolute));
            return bitmapImage;
        }

        public static BitmapImage getConferenceMemberUnVideoImage()
        {
            BitmapImage bitmapImage = new BitmapImage(new Uri("pack://application:,,,/Resources/images/icon_conference_member_video_nor.png", UriKind.Absolute));
            return bitmapImage;
        }
    }
}
