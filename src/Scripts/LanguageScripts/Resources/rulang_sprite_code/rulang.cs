class rulang { }
