var Sys = window.Sys || {};
// The liquidSky skin's settings for the client.
Sys.Skin = { name: 'liquidSky' };
