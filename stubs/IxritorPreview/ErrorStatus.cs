// Stand-in for the ixritor preview client package: the status codes of a preview permission answer,
// numbered as the permission codes (gpc) that the preview permission endpoint maps onto them.
namespace ixritor.Preview
{
    public enum ErrorStatus
    {
        Success = 200,
        IllegalArgument = 412,
        FileNotFound = 430,
        FileVerNotFound = 431,
        UserNotFound = 450,
        UnkownError = 500
    }
}
