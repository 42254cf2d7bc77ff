// The POCOs' `using AceTextEngine;` names the native engine's namespace, which supplies nothing here:
// their enums are generated into namespace WelteRen (FlatBuffer/WelteRen.fbs).
namespace AceTextEngine { }
