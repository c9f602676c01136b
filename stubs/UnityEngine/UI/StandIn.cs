// Stand-in-only hook (not in Unity): lets the player or a test type into an input field as a user would.
namespace UnityEngine.StandIn
{
    public interface ITypeable
    {
        // Sets the text (raising onValueChanged), then raises onSubmit and onEndEdit, as typing and pressing Enter does.
        void Type(string text);
    }
}
