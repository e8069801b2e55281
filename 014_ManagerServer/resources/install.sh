#!/usr/bin/env bash
# Installs the page libraries from npm and lays them out as the pages link them (wwwroot/, which the
# build copies to resources/ beside the program). Run once before `dotnet run`; tests don't need it.
set -euo pipefail
cd "$(dirname "$0")"
npm install --no-audit --no-fund --loglevel=error
m=node_modules
w=wwwroot
rm -rf "$w"
mkdir -p "$w"/{bootstrap,bootstrap5,jquery,knockoutjs,select2,datepicker,typeahead,autosize,vue,fontawesome,tailwind}
cp -r $m/bootstrap/dist/css $m/bootstrap/dist/js $m/bootstrap/dist/fonts "$w/bootstrap/"
cp $m/bootstrap/dist/js/bootstrap.min.js "$w/bootstrap/js/bootstrap-min.js"
cp -r $m/bootstrap5/dist/css $m/bootstrap5/dist/js "$w/bootstrap5/"
cp $m/bootstrap5/dist/css/bootstrap.rtl.css "$w/bootstrap5/css/bootstrap-rtl.css"
cp $m/jquery/dist/jquery.min.js "$w/jquery/jquery-1-8-2-min.js"
cp $m/jquery-ui-dist/jquery-ui.min.js "$w/jquery/jquery-ui-1-9-2-custom-min.js"
cp $m/globalize/lib/globalize.js "$w/jquery/globalize.js"
cp $m/knockout/build/output/knockout-latest.js "$w/knockoutjs/knockout.js"
cp $m/knockout-sortable/build/knockout-sortable.min.js "$w/knockoutjs/knockout-sortable.js"
cp $m/select2/select2.js $m/select2/select2.css $m/select2/select2-bootstrap.css $m/select2/*.png $m/select2/*.gif "$w/select2/"
cp $m/bootstrap-datepicker/dist/js/bootstrap-datepicker.min.js "$w/datepicker/bootstrap-datepicker.js"
cp $m/bootstrap-datepicker/dist/css/bootstrap-datepicker3.min.css "$w/datepicker/bootstrap-datepicker3.css"
cp $m/typeahead.js/dist/typeahead.bundle.min.js "$w/typeahead/typeahead-min.js"
cp $m/autosize/build/jquery.autosize.js "$w/autosize/jquery-autosize-min.js"
cp $m/vue/dist/vue.global.prod.js "$w/vue/vue.js"
cp -r $m/@fortawesome/fontawesome-free/css $m/@fortawesome/fontawesome-free/webfonts "$w/fontawesome/"
cp $m/@tailwindcss/browser/dist/index.global.js "$w/tailwind/tailwind.js"
cp -r $m/ace-builds/src-min-noconflict "$w/ace"
echo "resources laid out in $(pwd)/$w"
