// Stand-in for the host's add-in contract: the host program creates the add-in, hands it the
// application in ApplicationStart, calls Load, and calls Execute when its ribbon button is clicked.
namespace AddIn
{
    public interface IElecosoftAPPAddIn
    {
        void Load();
        void ApplicationStart(object application);
        void Execute(string function_data);
    }
}
