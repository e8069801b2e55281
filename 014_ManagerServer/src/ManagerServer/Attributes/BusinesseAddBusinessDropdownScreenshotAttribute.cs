/*
 * Declares a screenshot attribute with the fixed name CreateNewBusiness and fixed HTML for a
 * dropdown with a summary and two backtick-wrapped items. The base class hashes that HTML, so
 * every instance gets the same hash and shares one registry entry.
 */
using Manager.Attributes;

namespace ManagerServer.Attributes;

internal class BusinesseAddBusinessDropdownScreenshotAttribute : ScreenshotAttribute
{
    public BusinesseAddBusinessDropdownScreenshotAttribute()
        : base("CreateNewBusiness", """"
<div class="border rounded p-0.5 inline-block pointer-events-none"><div class="bg-neutral-200 text-neutral-900 p-8 dark:text-slate-200 dark:bg-slate-800 text-sm"><details open=""><summary class="border font-bold rounded-md py-3 px-4 bg-[#428bca] border-[#357ebd] text-white" style="box-shadow: inset 0px 1px 0px rgba(255,255,255,0.5)">`AddBusiness`</summary><div class="mt-2 py-2 rounded-md shadow-lg bg-white"><div class="px-8 py-2 text-white bg-[#428BCA] whitespace-nowrap">`CreateNewBusiness`</div><hr class="my-2"><div class="px-8 py-2 text-gray-700 whitespace-nowrap">`ImportBusiness`</div></div></details></div></div>
"""")
    {
    }
}
