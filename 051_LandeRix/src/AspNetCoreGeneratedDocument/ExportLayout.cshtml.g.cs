#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line default
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Kendo.Mvc.UI;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    #nullable restore
    #line (1,8)-(8,8) 2 "/Users/brimebex/src/LandeRix/LandeRix/Views/_ViewImports.cshtml"
using System;

#line default
#line hidden
    #nullable disable
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/ModelExport/ExportLayout.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_ModelExport_ExportLayout : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #line hidden
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
#nullable restore
#line 2 "/Users/brimebex/src/LandeRix/LandeRix/Views/ModelExport/ExportLayout.cshtml"
  
    ViewData["Title"] = "Export Layout";

#line default
#line hidden
#nullable disable
            WriteLiteral(@"
<style>
    body {
        background: #1a1a1a;
        color: #fff;
    }

    .export-container {
        max-width: 600px;
        margin: 20px auto;
        padding: 30px;
        background: #2a2a2a;
        border-radius: 8px;
        box-shadow: 0 4px 6px rgba(0,0,0,0.3);
    }

    .export-header {
        font-size: 18px;
        font-weight: 500;
        margin-bottom: 25px;
        padding-bottom: 15px;
        border-bottom: 1px solid #444;
    }

    .form-section {
        margin-bottom: 20px;
    }

    .form-row {
        display: flex;
        align-items: center;
        margin-bottom: 15px;
        gap: 10px;
    }

    .form-label {
        min-width: 150px;
        color: #ccc;
        font-size: 14px;
    }

    .form-control-wrapper {
        flex: 1;
    }

    .section-header {
        font-weight: 500;
        margin: 20px 0 10px 0;
        color: #fff;
        font-size: 14px;
    }

    .info-box {
        background: #1a1a1a;
        border: 1px solid #444;
        border-radius:");
            WriteLiteral(@" 4px;
        padding: 15px;
        margin: 20px 0;
        font-size: 13px;
        line-height: 1.6;
    }

    .info-box ul {
        margin: 10px 0;
        padding-left: 20px;
    }

    .info-box a {
        color: #4a9eff;
        text-decoration: none;
    }

    .info-box a:hover {
        text-decoration: underline;
    }

    .note-text {
        color: #ff6b6b;
        font-weight: bold;
    }

    .button-row {
        display: flex;
        gap: 10px;
        justify-content: flex-end;
        margin-top: 30px;
    }

    .chunk-section {
        border: 1px solid #444;
        border-radius: 4px;
        padding: 15px;
        margin: 15px 0;
    }

    .chunk-section-header {
        font-weight: 500;
        margin-bottom: 10px;
    }

    .indent {
        margin-left: 20px;
    }

    /* Kendo overrides for dark theme */
    .k-dropdownlist,
    .k-numerictextbox,
    .k-textbox {
        background: #1a1a1a;
        border-color: #444;
        color: #fff;
    }

    .k-checkbox:checked {");
            WriteLiteral(@"
        background-color: #4a9eff;
        border-color: #4a9eff;
    }
</style>

<div class=""export-container"">
    <div class=""export-header"">
        Export Layout
    </div>

    <div class=""form-section"">
        <div class=""section-header"">Source Model</div>
        <div class=""form-row"">
            <label class=""form-label"">Root Object</label>
            <div class=""form-control-wrapper"">
                ");
#nullable restore
#line 128 "/Users/brimebex/src/LandeRix/LandeRix/Views/ModelExport/ExportLayout.cshtml"
                Write(Html.Kendo().DropDownList()
                    .Name("rootIdSelector")
                    .DataTextField("name")
                    .DataValueField("id")
                    .DataSource(ds => ds.Read(read => read.Action("GetRootObjects", "API")))
                    .OptionLabel("Select root object...")
                    .Events(e => e.Change("onRootObjectChange").DataBound("onRootObjectDataBound"))
                    .HtmlAttributes(new { style = "width: 100%;" })
                    );

#line default
#line hidden
#nullable disable
            WriteLiteral("\n            </div>\n        </div>\n        <div class=\"form-row\">\n            <label class=\"form-label\">Device to export</label>\n            <div class=\"form-control-wrapper\">\n                ");
#nullable restore
#line 137 "/Users/brimebex/src/LandeRix/LandeRix/Views/ModelExport/ExportLayout.cshtml"
                Write(Html.Kendo().DropDownList()
                    .Name("deviceHighlightSelector")
                    .AutoBind(false)
                    .DataTextField("name")
                    .DataValueField("mac")
                    .DataSource(ds => ds.Read(read => read.Action("GetDevicesForRootObject", "API").Data("filterDevices")))
                    .OptionLabel("Selected Whole Object")
                    .Events(e => e.Change("onDeviceHighlightChange").DataBound("onDeviceHighlightDataBound"))
                    .HtmlAttributes(new { style = "width: 100%;" })
                    );

#line default
#line hidden
#nullable disable
            WriteLiteral("\n            </div>\n        </div>\n        <!-- Manual Range Row removed (moved to Dialog) -->\n        <div id=\"manualRangeDisplay\" class=\"form-row\" style=\"display:none; color: #fff; font-style: italic; font-size: 0.9em; margin-left: 160px;\">\n            Range: <span id=\"lblManualRange\">1-1</span>\n            <a href=\"javascript:openManualRangeDialog()\" style=\"color: #4a9eff; margin-left: 10px;\">Edit</a>\n        </div>\n        <div class=\"form-row\">\n            <label class=\"form-label\">Export Type</label>\n            <div class=\"form-control-wrapper\">\n                ");
#nullable restore
#line 156 "/Users/brimebex/src/LandeRix/LandeRix/Views/ModelExport/ExportLayout.cshtml"
                Write(Html.Kendo().DropDownList()
                    .Name("ExportType")
                    .DataTextField("Text")
                    .DataValueField("Value")
                    .BindTo(typeof(LandeRix.Enums.EXPORT_TYPE)
                        .GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static)
                        .Select(f => new SelectListItem { Text = f.GetValue(null).ToString(), Value = f.GetValue(null).ToString() })
                        .ToList())
                    .Value(LandeRix.Enums.EXPORT_TYPE.XLIGHTS_2D)
                    .Events(e => e.Change("onExportTypeChange"))
                    .HtmlAttributes(new { style = "width: 100%;" })
                );

#line default
#line hidden
#nullable disable
            WriteLiteral("\n            </div>\n        </div>\n        <div class=\"form-row\">\n            <label class=\"form-label\">Layout Type</label>\n            <div class=\"form-control-wrapper\">\n                ");
#nullable restore
#line 171 "/Users/brimebex/src/LandeRix/LandeRix/Views/ModelExport/ExportLayout.cshtml"
                Write(Html.Kendo().TextBox()
                    .Name("layoutTypeDisplay")
                    .Enable(false)
                    .HtmlAttributes(new { style = "width: 100%; opacity: 0.7;", placeholder = "Select an object..." })
                    .Value("")
                );

#line default
#line hidden
#nullable disable
            WriteLiteral("\n            </div>\n        </div>\n    </div>\n\n    <div id=\"advanced2dSection\" class=\"form-section\">\n        \n\n        <div id=\"zLayersRow\" class=\"form-row\">\n            <label class=\"form-label\"># of z-layers to export in 3d</label>\n            <div class=\"form-control-wrapper\">\n                ");
#nullable restore
#line 191 "/Users/brimebex/src/LandeRix/LandeRix/Views/ModelExport/ExportLayout.cshtml"
                Write(Html.Kendo().NumericTextBox()
                    .Name("ZLayers")
                    .Min(2)
                    .Max(500)
                    .Value(10)
                    .Format("{0:0}")
                    .Decimals(0)
                    .Spinners(true)
                    .HtmlAttributes(new { style = "width: 100px;" })
                    );

#line default
#line hidden
#nullable disable
            WriteLiteral(@"
            </div>
        </div>
    </div>

    <div class=""chunk-section"">
        <div class=""chunk-section-header"">Chunk</div>
        
        <div class=""form-row"">
            ");
#nullable restore
#line 210 "/Users/brimebex/src/LandeRix/LandeRix/Views/ModelExport/ExportLayout.cshtml"
       Write(Html.Kendo().CheckBox()
                .Name("SplitModelsIntoChunks")
                .Label("Split models into chunks"));

#line default
#line hidden
#nullable disable
            WriteLiteral(@"
        </div>

        <div class=""indent"" style=""margin-bottom: 10px; color: #999; font-size: 13px;"">
            <span class=""note-text"">Note:</span> Causes multiple output files to save.
        </div>

        <div class=""form-row"">
            <label class=""form-label"">Max pixels per chunk</label>
            <div class=""form-control-wrapper"">
                ");
#nullable restore
#line 220 "/Users/brimebex/src/LandeRix/LandeRix/Views/ModelExport/ExportLayout.cshtml"
                Write(Html.Kendo().NumericTextBox()
                    .Name("MaxPixelsPerChunk")
                    .Min(100)
                    .Max(10000)
                    .Value(2000)
                    .Format("{0:0}")
                    .Decimals(0)
                    .Spinners(true)
                    .HtmlAttributes(new { style = "width: 100px;" })
                    );

#line default
#line hidden
#nullable disable
            WriteLiteral(@"
            </div>
        </div>
    </div>

    <div id=""infoBox"" class=""info-box"">
        <strong>xLights Custom Models</strong>
        <ul>
            <li>Grid size limit = 1000x1000x1000</li>
            <li>Unplaceable lights will appear along the bottom.</li>
            <li>Use <em>Settings Detect</em> to auto-configure most setups.</li>
            <li>Import layouts into Custom Model Editor!
                <span class=""note-text"">NOTE:</span> XLights custom models may be uneditable if any dimension is <strong>greater</strong> than 1000.
            </li>
        </ul>
        For a breakdown of all functionality, visit this website<br/>
        <a href=""https://exporter-docs.example/post/exporter-information\"" target=""_blank"">
            Exporter Information
        </a>
    </div>

    <div class=""button-row"">
        ");
#nullable restore
#line 242 "/Users/brimebex/src/LandeRix/LandeRix/Views/ModelExport/ExportLayout.cshtml"
   Write(Html.Kendo().Button()
            .Name("btnSettingsDetect")
            .Content("Settings Detect")
            .Icon("question")
            .HtmlAttributes(new { onclick = "settingsDetect()" })
        );

#line default
#line hidden
#nullable disable
            WriteLiteral("\n\n        ");
#nullable restore
#line 248 "/Users/brimebex/src/LandeRix/LandeRix/Views/ModelExport/ExportLayout.cshtml"
   Write(Html.Kendo().Button()
            .Name("btnTest")
            .Content("Test")
            .ThemeColor(ThemeColor.Info)
            .HtmlAttributes(new { onclick = "testExport()" })
        );

#line default
#line hidden
#nullable disable
            WriteLiteral("\n\n        ");
#nullable restore
#line 254 "/Users/brimebex/src/LandeRix/LandeRix/Views/ModelExport/ExportLayout.cshtml"
   Write(Html.Kendo().Button()
            .Name("btnExport")
            .Content("Export")
            .ThemeColor(ThemeColor.Primary)
            .HtmlAttributes(new { onclick = "exportModel()" })
        );

#line default
#line hidden
#nullable disable
            WriteLiteral("\n    </div>\n    <div id=\"exportStatus\" style=\"display:none; text-align: right; margin-top: 10px; color: #4a9eff; font-style: italic;\"></div>\n</div>\n\n");
#nullable restore
#line 262 "/Users/brimebex/src/LandeRix/LandeRix/Views/ModelExport/ExportLayout.cshtml"
Write(Html.Kendo().Window()
    .Name("wndManualRange")
    .Title("Select Manual Index Range")
    .Content(item => new global::Microsoft.AspNetCore.Mvc.Razor.HelperResult(async (global::System.IO.TextWriter __razor_template_writer) =>
    {
        PushWriter(__razor_template_writer);
        WriteLiteral("\n        <div style=\"padding: 20px;\">\n            <p>Enter the start and end index (1-based):</p>\n            <div style=\"display:flex; gap:10px; align-items:center; margin-bottom: 20px;\">\n                <label>Start:</label>\n                ");
        Write(Html.Kendo().NumericTextBox()
                .Name("ManualStart")
                .Min(1)
                .Value(1)
                .Format("{0:0}")
                .Decimals(0)
                .HtmlAttributes(new { style = "width: 120px;" }));
        WriteLiteral("\n                <label>End:</label>\n                ");
        Write(Html.Kendo().NumericTextBox()
                .Name("ManualEnd")
                .Min(1)
                .Value(1)
                .Format("{0:0}")
                .Decimals(0)
                .HtmlAttributes(new { style = "width: 120px;" }));
        WriteLiteral("\n            </div>\n            <div style=\"text-align: right;\">\n                ");
        Write(Html.Kendo().Button()
                .Name("btnManualOK")
                .Content("OK")
                .ThemeColor(ThemeColor.Primary)
                .HtmlAttributes(new { onclick = "confirmManualRange()" }));
        WriteLiteral("\n                ");
        Write(Html.Kendo().Button()
                .Name("btnManualCancel")
                .Content("Cancel")
                .HtmlAttributes(new { onclick = "cancelManualRange()" }));
        WriteLiteral("\n            </div>\n        </div>\n    ");
        PopWriter();
    }))
    .Visible(false)
    .Modal(true)
    .Draggable(true)
    .Width(400));

#line default
#line hidden
#nullable disable
            WriteLiteral("\n\n");
#nullable restore
#line 302 "/Users/brimebex/src/LandeRix/LandeRix/Views/ModelExport/ExportLayout.cshtml"
Write(Html.Kendo().Window()
    .Name("wndTestResult")
    .Title("Export Test Results")
    .Visible(false)
    .Modal(true)
    .Draggable(true)
    .Resizable(r => r.Enabled(false))
    .Width(350)
    .Actions(actions => actions.Close()));

#line default
#line hidden
#nullable disable
            WriteLiteral("\n\n\n<script>\n    function getFormData() {\n        return {\n            RootId: $(\"#rootIdSelector\").data(\"kendoDropDownList\").value(),\n            MacAddress: $(\"#deviceHighlightSelector\").data(\"kendoDropDownList\").value(),\n            ManualStart: $(\"#ManualStart\").data(\"kendoNumericTextBox\").value(),\n            ManualEnd: $(\"#ManualEnd\").data(\"kendoNumericTextBox\").value(),\n            ModelLayoutType: $(\"#layoutTypeDisplay\").val(),\n            ExportType: $(\"#ExportType\").data(\"kendoDropDownList\").value(),\n            ZLayers: $(\"#ZLayers\").data(\"kendoNumericTextBox\").value(),\n            CompressGeneratedLayout: $(\"#CompressGeneratedLayout\").is(\":checked\"),\n            SkipEmptyRows: $(\"#SkipEmptyRows\").is(\":checked\"),\n            SkipEmptyColumns: $(\"#SkipEmptyColumns\").is(\":checked\"),\n            SplitModelsIntoChunks: $(\"#SplitModelsIntoChunks\").is(\":checked\"),\n            MaxPixelsPerChunk: $(\"#MaxPixelsPerChunk\").data(\"kendoNumericTextBox\").value()\n        };\n    }\n\n    function filterDevices() {\n   ");
            WriteLiteral(@"     return { rootId: $(""#rootIdSelector"").val() };
    }

    function onDeviceHighlightDataBound() {
        var dropdown = this;
        var data = dropdown.dataSource.data();
        
        // Add manual range option if not already there
        var hasManual = false;
        for (var i = 0; i < data.length; i++) {
            if (data[i].mac === ""__MANUAL__"") {
                hasManual = true;
                break;
            }
        }
        
        if (!hasManual) {
            dropdown.dataSource.add({ name: ""Manual index range"", mac: ""__MANUAL__"" });
        }
        
        // Add Separate Files option
        var hasSeparate = false;
        for (var i = 0; i < data.length; i++) {
             if (data[i].mac === ""__SEPARATE__"") {
                 hasSeparate = true;
                 break;
             }
        }
        if (!hasSeparate) {
            dropdown.dataSource.add({ name: ""Separate Export Per Device"", mac: ""__SEPARATE__"" });
        }
    }

    function onRootObjectDataBou");
            WriteLiteral(@"nd(e) {
        var ds = this.dataSource;
        // Check for existence before adding to prevent duplicates on re-read
        // We use a specific ID for ""All""
        var allOption = ds.get(""__ALL__"");
        if (!allOption) {
            ds.add({ id: ""__ALL__"", name: ""Export all objects"" });
        }
    }

    function onRootObjectChange() {
        var rootId = this.value();
        var deviceSelector = $(""#deviceHighlightSelector"").data(""kendoDropDownList"");
        
        // Hide manual range display by default on change
        $(""#manualRangeDisplay"").hide();

        if (rootId === ""__ALL__"") {
            // Clear layout type info
            $(""#layoutTypeDisplay"").val(""Multiple"");
            
            if (deviceSelector) {
                // Force Enable and Set Data for Separate Files
                deviceSelector.enable(true);
                deviceSelector.dataSource.data([{ name: ""Separate Export Per Device"", mac: ""__SEPARATE__"" }]);
                deviceSelector.value(""__SEPARATE_");
            WriteLiteral("_\");\n                deviceSelector.trigger(\"change\");\n            }\n            return;\n        } \n        \n        // Normal behavior for single root\n        if (deviceSelector) {\n            deviceSelector.value(\"\");\n            deviceSelector.enable(true);\n        }\n\n        if (rootId) {\n            $.get(\"/API/GetLayout\", { rootId: rootId }, function(res) {\n                if (res && res.source === \"3d\") {\n                    $(\"#layoutTypeDisplay\").val(\"3d\");\n                } else {\n                    $(\"#layoutTypeDisplay\").val(\"flat\");\n                }\n\n                // Set max for manual pickers\n                var count = res ? res.count : 0;\n                var startPicker = $(\"#ManualStart\").data(\"kendoNumericTextBox\");\n                var endPicker = $(\"#ManualEnd\").data(\"kendoNumericTextBox\");\n                if (startPicker) startPicker.max(count);\n                if (endPicker) {\n                    endPicker.max(count);\n                    endPicker.value(count);\n                }\n\n    ");
            WriteLiteral(@"            if (deviceSelector) {
                    deviceSelector._isGroup = res.isGroup;
                    deviceSelector.dataSource.read();
                }
            });
        } else {
            $(""#layoutTypeDisplay"").val("""");
            if (deviceSelector) {
                deviceSelector.dataSource.data([]);
            }
        }
    }

    function onDeviceHighlightChange() {
        var val = this.value();
        var dropdown = this;
        
        if (val === ""__MANUAL__"") {
            openManualRangeDialog();
        } else if (val === ""__SEPARATE__"") {
            // Do nothing special, just valid selection
             $(""#ManualStart"").data(""kendoNumericTextBox"").value(null);
             $(""#ManualEnd"").data(""kendoNumericTextBox"").value(null);
             $(""#manualRangeDisplay"").hide();
        } else if (val && val !== """") {
            // Specific device selected
            var dataItem = dropdown.dataItem();
            if (dataItem) {
                var start = (dataIt");
            WriteLiteral(@"em.startIndex || 0) + 1; // 1-based
                var count = dataItem.ledCount || 0;
                var end = start + count - 1;

                // Set values
                $(""#ManualStart"").data(""kendoNumericTextBox"").value(start);
                $(""#ManualEnd"").data(""kendoNumericTextBox"").value(end);
                
                // Update display
                $(""#lblManualRange"").text(start + "" to "" + end);
                $(""#manualRangeDisplay"").show();
            }
        } else {
            // All Devices / Reset
            $(""#ManualStart"").data(""kendoNumericTextBox"").value(null);
            $(""#ManualEnd"").data(""kendoNumericTextBox"").value(null);
            $(""#manualRangeDisplay"").hide();
        }
    }

    function openManualRangeDialog() {
        var wnd = $(""#wndManualRange"").data(""kendoWindow"");
        wnd.center().open();
    }

    function confirmManualRange() {
        var start = $(""#ManualStart"").val();
        var end = $(""#ManualEnd"").val();
        $(""#lblManualR");
            WriteLiteral(@"ange"").text(start + "" to "" + end);
        $(""#manualRangeDisplay"").show();
        $(""#wndManualRange"").data(""kendoWindow"").close();
    }

    function cancelManualRange() {
        var wnd = $(""#wndManualRange"").data(""kendoWindow"");
        wnd.close();
        
        // If we are cancelling and no range is confirmed/set, maybe reset dropdown?
        // Checking if display is hidden means we just selected it and cancelled immediately
        if (!$(""#manualRangeDisplay"").is("":visible"")) {
             $(""#deviceHighlightSelector"").data(""kendoDropDownList"").value("""");
        }
    }

    function onExportTypeChange() {
        updateInfoBox();
        updateVisibility();
    }

    function updateVisibility() {
        var exportType = $(""#ExportType"").data(""kendoDropDownList"").value();
        var XLIGHTS_2D = """);
#nullable restore
#line 500 "/Users/brimebex/src/LandeRix/LandeRix/Views/ModelExport/ExportLayout.cshtml"
                     Write(LandeRix.Enums.EXPORT_TYPE.XLIGHTS_2D);

#line default
#line hidden
#nullable disable
            WriteLiteral("\";\n        var XLIGHTS_3D = \"");
#nullable restore
#line 501 "/Users/brimebex/src/LandeRix/LandeRix/Views/ModelExport/ExportLayout.cshtml"
                     Write(LandeRix.Enums.EXPORT_TYPE.XLIGHTS_3D);

#line default
#line hidden
#nullable disable
            WriteLiteral(@""";

        var isXLights = (exportType === XLIGHTS_2D || exportType === XLIGHTS_3D);
        var isXLights3D = (exportType === XLIGHTS_3D);


        // Z-LAYERS: hide if non-xLights
        if (isXLights) {
            $(""#zLayersRow"").show();
        } else {
            $(""#zLayersRow"").hide();
        }

        // Entire section visibility
        if (isXLights) {
             $(""#advanced2dSection"").show();
        } else {
             $(""#advanced2dSection"").hide();
        }
    }

    function updateInfoBox() {
        var exportType = $(""#ExportType"").data(""kendoDropDownList"").value();
        var infoBox = $(""#infoBox"");
        var html = """";

        // Values from Enums.EXPORT_TYPE
        var XLIGHTS_2D = """);
#nullable restore
#line 527 "/Users/brimebex/src/LandeRix/LandeRix/Views/ModelExport/ExportLayout.cshtml"
                     Write(LandeRix.Enums.EXPORT_TYPE.XLIGHTS_2D);

#line default
#line hidden
#nullable disable
            WriteLiteral("\";\n        var XLIGHTS_3D = \"");
#nullable restore
#line 528 "/Users/brimebex/src/LandeRix/LandeRix/Views/ModelExport/ExportLayout.cshtml"
                     Write(LandeRix.Enums.EXPORT_TYPE.XLIGHTS_3D);

#line default
#line hidden
#nullable disable
            WriteLiteral("\";\n        var WLED = \"");
#nullable restore
#line 529 "/Users/brimebex/src/LandeRix/LandeRix/Views/ModelExport/ExportLayout.cshtml"
               Write(LandeRix.Enums.EXPORT_TYPE.WLED);

#line default
#line hidden
#nullable disable
            WriteLiteral("\";\n        var MAGICQ = \"");
#nullable restore
#line 530 "/Users/brimebex/src/LandeRix/LandeRix/Views/ModelExport/ExportLayout.cshtml"
                 Write(LandeRix.Enums.EXPORT_TYPE.MAGICQ);

#line default
#line hidden
#nullable disable
            WriteLiteral("\";\n        var LIGHTORAMA = \"");
#nullable restore
#line 531 "/Users/brimebex/src/LandeRix/LandeRix/Views/ModelExport/ExportLayout.cshtml"
                     Write(LandeRix.Enums.EXPORT_TYPE.LIGHTORAMA);

#line default
#line hidden
#nullable disable
            WriteLiteral(@""";

        if (exportType === XLIGHTS_2D || exportType === XLIGHTS_3D) {
            html += ""<strong>XLights Custom Models</strong>"" +
                ""<ul>"" +
                ""<li>Grid size limit = 1000x1000x1000.</li>"" +
                ""<li>Unplaceable lights will appear along the bottom.</li>"" +
                ""<li>Use <em>Settings Detect</em> to auto-configure most setups.</li>"" +
                ""<li>Chunk layouts into multiple files to meet constraints.</li>"" +
                ""</ul>"" +
                ""<u>NOTE</u>: XLights custom models may be uneditable if either dimension is greater than 1000.<br />"";
        } else if (exportType === WLED) {
            html += ""<strong>WLED Custom Models</strong>"" +
                ""<ul>"" +
                ""<li>WLED <strong>version 0.15+ ONLY.</strong>  2d.</li>"" +
                ""<li>No hard grid size limit.</li>"" +
                ""<li>Unplaceable lights will appear along the bottom.</li>"" +
                ""<li>Use <em>Settings Detect</em> to auto-configure");
            WriteLiteral(@" most setups.</li>"" +
                ""</ul>"";
        } else if (exportType === MAGICQ) {
            html += ""<strong>Chamsys MagicQ Models</strong>"" +
                ""<ul>"" +
                ""<li>Grid size limit = 1024x1024.  2d only.</li>"" +
                ""<li>Unplaceable lights will appear along the bottom.</li>"" +
                ""<li>Use <em>Settings Detect</em> to auto-configure most setups.</li>"" +
                ""<li>Chunk layouts into multiple files to meet constraints.</li>"" +
                ""</ul>"";
        } else if (exportType === LIGHTORAMA) {
            html += ""<strong>Lightorama Custom Models</strong>"" +
                ""<ul>"" +
                ""<li>.LPEPROP format.</li>"" +
                ""<li>grid size limit = 2000x2000.  2d only.</li>"" +
                ""<li>Unplaceable lights will appear along the bottom.</li>"" +
                ""<li>Use <em>Settings Detect</em> to auto-configure most setups.</li>"" +
                ""</ul>"";
        }

        html += ""For a breakdown of all funct");
            WriteLiteral("ionality, visit this website: <a href=\\\"https://exporter-docs.example/post/exporter-information\\\" target=\\\"_blank\\\">Exporter Information (exporter-docs.example)</a>\";\n        infoBox.html(html);\n    }\n\n    // WebSocket setup for installation filter changes\n    var ws = null;\n    var reconnectInterval = null;\n\n    function connectWebSocket() {\n        try {\n            const protocol = window.location.protocol === \'https:\' ? \'wss:\' : \'ws:\';\n            const wsUrl = `${protocol}//${window.location.host}/ws/session`;\n            ws = new WebSocket(wsUrl);\n\n            ws.onopen = () => {\n                console.log(\'WebSocket connected\');\n                if (reconnectInterval) {\n                    clearInterval(reconnectInterval);\n                    reconnectInterval = null;\n                }\n                \n                // Keep-alive\n                setInterval(() => {\n                    if (ws && ws.readyState === WebSocket.OPEN) ws.send(\'ping\');\n                }, 30000);\n       ");
            WriteLiteral(@"     };

            ws.onmessage = (event) => {
                if (event.data === 'installation-filter-changed') {
                    console.log('Installation filter changed - refreshing dropdowns');
                    
                    var rootDdl = $(""#rootIdSelector"").data(""kendoDropDownList"");
                    if (rootDdl) rootDdl.dataSource.read();

                    var devDdl = $(""#deviceHighlightSelector"").data(""kendoDropDownList"");
                    if (devDdl) devDdl.dataSource.read();
                } else if (event.data.startsWith('export-progress:')) {
                    var msg = event.data.substring('export-progress:'.length);
                    $(""#exportStatus"").text(msg).show();
                }
            };
            
            ws.onclose = () => {
                ws = null;
                if (!reconnectInterval) {
                   reconnectInterval = setInterval(connectWebSocket, 5000);
                }
            };

        } catch (err) {
            consol");
            WriteLiteral(@"e.error(""WS Error"", err);
        }
    }

    $(document).ready(function() {
        connectWebSocket();
        updateInfoBox();
        updateVisibility();
    });

    function settingsDetect() {
        /* Left unwired as requested */
        console.log(""Settings Detect clicked - not implemented"");
    }

    function testExport() {
        var data = getFormData();
        
        $.ajax({
            url: ""/ModelExport/Test"",
            type: ""POST"",
            contentType: ""application/json"",
            data: JSON.stringify(data),
            success: function(rawResult) {
                // The controller returns a JSON string, so we might need to parse it if jQuery hasn't already (it thinks it's a string because return type is string)
                var result = rawResult;
                if (typeof result === ""string"") {
                     try { result = JSON.parse(result); } catch(e) {}
                }

                if (result.Success) {
                    var html = ""<div style='pad");
            WriteLiteral("ding:15px; font-size: 14px;\'>\" +\n                        \"<div style=\'margin-bottom: 10px; font-weight: bold; color: #4cd964;\'><span class=\'k-icon k-i-check-circle\'></span> Export Check Successful</div>\" +\n                        \"<table style=\'width:100%\'>\" +\n                        \"<tr><td style=\'color:#ccc\'>Grid Dimensions:</td><td style=\'text-align:right\'>\" + result.Width + \" x \" + result.Height + \" x \" + result.Depth + \"</td></tr>\" +\n                        \"<tr><td style=\'color:#ccc\'>Overflow Pixels:</td><td style=\'text-align:right; color:\" + (result.WouldntFit > 0 ? \"#ff6b6b\" : \"#fff\") + \"\'>\" + result.WouldntFit + \"</td></tr>\" +\n                        \"</table>\" +\n                        \"</div>\";\n                    \n                    var wnd = $(\"#wndTestResult\").data(\"kendoWindow\");\n                    wnd.content(html);\n                    wnd.center().open();\n                } else {\n                    kendo.alert(\"Test Failed: \" + (result.ErrorMessage || \"Unknown error\"));\n                }\n");
            WriteLiteral(@"            },
            error: function(xhr) {
                kendo.alert(""Test failed: "" + xhr.responseText);
            }
        });
    }

    function exportModel() {
        var data = getFormData();
        
        // Disable button to prevent double-click
        var btn = $(""#btnExport"").data(""kendoButton"");
        if (btn) btn.enable(false);

        $(""#exportStatus"").text(""Starting export..."").show();
        
        // Use XMLHttpRequest to handle file download
        var xhr = new XMLHttpRequest();
        xhr.open('POST', '/ModelExport/Export', true);
        xhr.setRequestHeader('Content-Type', 'application/json');
        xhr.responseType = 'blob';
        
        xhr.onload = function() {
            if (xhr.status === 200) {
                // Create download link
                var blob = xhr.response;
                var link = document.createElement('a');
                link.href = window.URL.createObjectURL(blob);
                
                // Extract filename from Con");
            WriteLiteral(@"tent-Disposition header if available
                var contentDisposition = xhr.getResponseHeader('Content-Disposition');
                var filename = 'layout_export.csv';
                if (contentDisposition) {
                    var matches = /filename[^;=\n]*=((['""]).*?\2|[^;\n]*)/.exec(contentDisposition);
                    if (matches != null && matches[1]) {
                        filename = matches[1].replace(/['""]/g, '');
                    }
                }
                
                link.download = filename;
                document.body.appendChild(link);
                link.click();
                document.body.removeChild(link);
                window.URL.revokeObjectURL(link.href);
                
                kendo.alert(""Export successful! File downloaded."");
            } else if (xhr.status === 429) {
                // Handle ""Too Many Requests"" (Lock)
                // Read response text (need to parse blob since responseType is blob)
                var reader = ");
            WriteLiteral(@"new FileReader();
                reader.onload = function() {
                    kendo.alert(""Wait! "" + (reader.result || ""Export in progress.""));
                };
                reader.readAsText(xhr.response);
            } else {
                // Try to read error message from response
                var reader = new FileReader();
                reader.onload = function() {
                    kendo.alert(""Export failed: "" + reader.result);
                };
                reader.readAsText(xhr.response);
            }
            // Always re-enable button and clear status
            if (btn) btn.enable(true);
            $(""#exportStatus"").hide().text("""");
        };
        
        xhr.onerror = function() {
            kendo.alert(""Export failed: Network error"");
            if (btn) btn.enable(true);
            $(""#exportStatus"").hide().text("""");
        };
        
        xhr.send(JSON.stringify(data));
    }
</script>
");
        }
        #pragma warning restore 1998
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; } = default!;
        #nullable disable
    }
}
#pragma warning restore 1591
