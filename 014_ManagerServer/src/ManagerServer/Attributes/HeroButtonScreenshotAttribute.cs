/*
 * Declares a screenshot attribute whose HTML is built from the two constructor arguments. Both
 * values are interpolated into the markup, but only name becomes the base Name. Any change to
 * title or name changes the markup and its hash, which gives a separate registry entry.
 */
using Manager.Attributes;

namespace ManagerServer.Attributes;

internal class HeroButtonScreenshotAttribute : ScreenshotAttribute
{
    public HeroButtonScreenshotAttribute(string title, string name)
        : base(name, $"""
<div class="border rounded p-0.5 inline-block pointer-events-none"><div class="mt-4 ms-4 pe-8 items-center bg-neutral-100 p-4 border-neutral-200 border-s border-t rounded-ss-lg dark:bg-slate-800 dark:border-slate-700 dark:shadow-none flex space-x-4 rtl:space-x-reverse" style="box-shadow: inset 0px 1px 0px #fff"><span class="text-base font-bold text-neutral-300 dark:text-gray-400" style="text-shadow: 1px 1px 0px #fff">`{title}`</span><span class="bg-white text-neutral-700 border border-neutral-300 font-semibold rounded-md py-2 px-4 text-sm">`{name}`</span></div></div>
""")
    {
    }
}
