// Stand-in of the web sites www.collage-host.example and www.galleries.example (one social-galleries
// service behind both names), which cannot be had here. The app reaches it as its HTTP proxy.
GalleryStandIn.GalleryServer.Create(args).Run();
