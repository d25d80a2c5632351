/*
 * Three-way choice, No, Yes or Auto, valued 0, 1 and 2.
 */
namespace WebServices.AddIn
{
    public enum ToPromptUser
    {
        No,
        Yes,
        Auto
    }
}
