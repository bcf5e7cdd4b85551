/// <summary>
/// The store a build is published to. NA, the default value, means the middleware was not
/// initialised.
/// </summary>
public enum AppStore
{
	NA,
	iTunes,
	GooglePlay,
	Amazon
}
