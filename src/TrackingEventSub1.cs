/// <summary>
/// Fourteen lowercase, underscore-joined tracking values, such as app_crash and startup_time.
/// </summary>
public enum TrackingEventSub1
{
	age_gate,
	app_crash,
	cloud_sync,
	download,
	fb_connect,
	frame_rate,
	incent_video,
	loyalty_stamps,
	memory_warning,
	memory_warning_startup,
	notification,
	notification_register,
	session_complete,
	startup_time,
}
