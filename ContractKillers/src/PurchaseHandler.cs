/*
 * Declares PurchaseHandler as an empty class with no fields or methods.
 */
using System.Windows;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Info;
using DLCFramework;

class PurchaseHandler
{

}
