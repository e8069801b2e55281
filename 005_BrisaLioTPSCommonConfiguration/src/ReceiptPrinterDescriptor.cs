/*
 * Describes a receipt printer by adding a copy count and a low-DPI flag to the base printer
 * descriptor, and turns that description into two outputs: an XML configuration fragment and a
 * receipt printer configuration item. Both outputs read the same properties, so a new setting has
 * to be added to each of them to keep them in step.
 */
using System;
using System.Configuration;
using System.IO.Ports;
using System.Xml.Linq;

namespace BrisaLio.TPS.Common.Configuration
{
  [Serializable]
  public class ReceiptPrinterDescriptor : PrinterDescriptor
  {
    // Backing store
    private int _receiptCopies;
    private bool _lowDpi;

    public ReceiptPrinterDescriptor(PrinterStatus status, InternalPrinterStatus internalStatus)
      : base(status, internalStatus)
    {

    }

    public int ReceiptCopies
    {
      get
      {
        return _receiptCopies;
      }
      set
      {
        _receiptCopies = value;
      }
    }

    public bool LowDpi
    {
      get
      {
        return _lowDpi;
      }
      set
      {
        _lowDpi = value;
      }
    }

    public override XDocument ToConfigurationFragment()
    {
      // The item sits under a section named ReceiptPrinters; XAttribute converts each value to
      // text, so LowDpi is written as true or false.
      XElement xFragment = new XElement("xFragment",
        new XElement("xSection", new XAttribute("Name", "ReceiptPrinters"),
            new XElement("xItem",
            new XAttribute("Name", Name),
            new XAttribute("Description", Description),
            new XAttribute("ModelName", Model.Name),
            new XAttribute("ConnectionParameters", Connection.BuildConnectionParametersString()),
            new XAttribute("ReceiptCopies", ReceiptCopies),
            new XAttribute("LowDpi", LowDpi))));

      return new XDocument(new XDeclaration("1.0", "utf-8", "yes"), xFragment);
    }


    public override PrinterConfigurationItem ToPrinterConfigurationItem()
    {
      return new ReceiptPrinterConfigurationItem(
        Name,
        Name,
        Description,
        ModelName,
        Connection.ToConnectionParameters(),
        ReceiptCopies,
        LowDpi);
    }
  }
}
