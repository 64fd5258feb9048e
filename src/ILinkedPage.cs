/// <summary>
/// A page that a page pushed over it can take down and bring back in place, without popping it.
/// </summary>
public interface ILinkedPage
{
	void LinkedShow();
	void LinkedHide();
}
