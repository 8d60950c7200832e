/*
 * Holds integer codes that tell audio settings apart from app settings.
 */
namespace EvsaNia.Settings
{
	internal class SettingsConstants
	{
		public const int AUDIO_SETTINGS = 1;

		public const int APP_SETTINGS = 2;
	}
}
