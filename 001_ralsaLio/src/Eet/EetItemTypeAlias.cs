// The app's EET item type is the EET library's AlredorEetItemType (same members and display
// names); this alias keeps the app's name for it in every file.
global using EetItemType = Velsara.Eet.Constants.AlredorEetItemType;
