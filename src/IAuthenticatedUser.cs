/// <summary>
/// The signed-in platform user that UserSession holds; nothing reads members from it yet.
/// </summary>
public interface IAuthenticatedUser
{
}
